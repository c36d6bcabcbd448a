/*
 * A callback that, whenever a control fires it, deactivates every object in targets; it never
 * reactivates them.
 */
using UnityEngine;

public class GUICallbackToggleCleanup : GUICallbackBase, IDescriptable {

    public GameObject[] targets;

    public string Description {
        get {
            if (targets == null)
                return string.Empty;
            else
                return "Reset " + targets.Length;
        }
    }

    public override void OnCallback(Component sender, string e) {
        Toggle();
    }

    // FUNCTIONS
		
	void Toggle()
	{
		for(int i=0; i<targets.Length; ++i)
			targets[i].SetActive(false);
	}
}
