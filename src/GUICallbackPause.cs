/*
 * Menu callback that toggles the game manager's pause state, so the same button both pauses and
 * resumes.
 */
using UnityEngine;

public class GUICallbackPause : GUICallbackBase, IDescriptable
{
    public string Description
    {
        get { return "Pause Level"; }
    }

    void Pause()
    {
        SkateGameManager.Instance.PauseToggle();
    }

    public override void OnCallback(Component sender, string name)
    {
        Pause();
    }
}
