/*
 * Menu callback that finds the level at the level selection manager's pointer, stores that level's
 * name as the selected level and, outside single player, then tells the network manager.
 */
using UnityEngine;


public class GUICallbackLevelSelection : GUICallbackBase, IDescriptable
{
	public string Description
	{
		get { return "Change Selected Level"; }
	}
	
	void ChangeSelectedLevel()
	{
	
				GlobalInformation.SelectedLevel =
				GameLevels.instance
			.levels[
				LevelSelectionManager.instance.pointer]
			.name
			.m_value;

        if (!GlobalInformation.SinglePlayer)
        {
            NetworkManager.instance.NotifyLevel();
        }
	}

	public override void OnCallback(Component sender, string name)
	{
		ChangeSelectedLevel();
	}
}
