/*
 * Waits time seconds after Start, then loads sceneName; with the defaults it loads Main after
 * three seconds.
 */
using UnityEngine;
using System.Collections;

public class LoadSceneTimed : MonoBehaviour {
	public float time = 3;
	public string sceneName = "Main";
	void Start () {
		StartCoroutine(LoadScene());	
	}
	
	public IEnumerator LoadScene(){
		yield return new WaitForSeconds(time);
		Application.LoadLevel(sceneName);		
	}
}
