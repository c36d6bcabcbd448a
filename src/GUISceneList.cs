/*
 * Draws a column of buttons, one for each name in scenesToLoad, and each button starts an
 * asynchronous load of its scene; the column is 150 wide, 10 pixels from the left and 100 pixels
 * from the top.
 */
using UnityEngine;

public class GUISceneList : MonoBehaviour {

    public string[] scenesToLoad;

    private void OnGUI() {
        GUI.depth = GuiLayerManager.HUD;

        GUI.skin.button.fixedHeight = 50;

        GUILayout.BeginHorizontal();
        GUILayout.Space(10);
        GUILayout.BeginVertical(GUILayout.Width(150));
        GUILayout.Space(100);

        foreach (string sceneName in scenesToLoad) {
            if (GUILayout.Button(string.Format("Load {0}", sceneName)))
                Application.LoadLevelAsync(sceneName);
        }

        GUILayout.EndVertical();
        GUILayout.EndHorizontal();
    }
}
