/*
 * Loading screen that starts an asynchronous load of GlobalInformation.SelectedLevel. A coroutine
 * copies the load's progress every frame until it is done, and OnGUI shows it as a centred
 * percentage.
 */
using UnityEngine;
using System.Collections;

public class LoadingManager : MonoBehaviour {
	
	int progress = 0;
	
	public GUIStyle skin;
	
	
	void Start () {
		progress = 0;
		AsyncOperation async = Application.LoadLevelAsync(GlobalInformation.SelectedLevel);
		StartCoroutine(LoadLevelAsync(async));
		
		// The font scales with screen width against a 1024-pixel reference; for example, a
		// 2048-wide screen doubles it.
		float scaler = Screen.width / 1024f;
		skin.fontSize = (int)( skin.fontSize * scaler );
		
		Resources.UnloadUnusedAssets();
	}
	
	void OnGUI(){
		GUI.Label(new Rect(Screen.width/2 - Screen.width / 8,Screen.height/2 - Screen.height / 10, Screen.width / 4, Screen.height / 10),progress+"%", skin);
	}
	
	IEnumerator LoadLevelAsync(AsyncOperation async){
		while(!async.isDone){
			progress = (int)(async.progress * 100);
			yield return null;
		}
	}
}
