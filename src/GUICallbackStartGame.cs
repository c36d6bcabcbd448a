/*
 * Menu callback that in single player loads the intermediary loading scene; in multiplayer it only
 * sets the network manager's checkBuffer flag and loads nothing itself.
 */
using UnityEngine;

public class GUICallbackStartGame : GUICallbackBase, IDescriptable
{
    public string Description
    {
        get { return "Start Game!"; }
    }

    public override void OnCallback(Component sender, string name)
    {
        StartGame();
    }

    void StartGame()
    {
        if (GlobalInformation.SinglePlayer)
        {
            Application.LoadLevel("IntermediaryLoadingLevel");
        }
        else
        {
            NetworkManager.instance.checkBuffer = true;
        }
    }
}
