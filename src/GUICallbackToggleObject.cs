/*
 * A callback that flips the active state of m_target, or of its own object when m_target is unset.
 * When that object carries a GUIWindow with smooth transitions, opening and closing run a 0.25
 * second tween that drives the window's SetWindowTransition. Opening activates the object at once,
 * while closing waits until the tween has finished before deactivating it.
 */
using UnityEngine;

public class GUICallbackToggleObject : GUICallbackBase, IDescriptable {

    private const float c_transitionTime = 0.25f;
    public GameObject m_target;

    public string Description {
        get {
            if (m_target)
                return string.Format("Toggle {0}", m_target.name.ToLower());
            else
                return "Toggle this object";
        }
    }

    public override void OnCallback(Component sender, string name) {
        GameObject go = m_target ? m_target : this.gameObject;

        GUIWindow window = go.GetComponent<GUIWindow>();

        // Toggle state
        bool state = !go.activeSelf;


        if (window && window.m_smoothTransition) {
            if (state) {
                iTween.ValueTo(go, iTween.Hash("from", 0.0f, "to", 1f,
                                                "onupdate", "SetWindowTransition",
                                                "easetype", iTween.EaseType.easeOutSine,
                                                "time", c_transitionTime));
                window.gameObject.SetActive(true);
            } else {
                iTween.ValueTo(go, iTween.Hash("from", 1f, "to", 0.0f,
                                                "onupdate", "SetWindowTransition",
                                                "easetype", iTween.EaseType.easeInSine,
                                                "time", c_transitionTime));

                // The object has to stay active while the fade-out tween runs, so deactivation is
                // scheduled for the same duration instead of happening here.
                window.Invoke("DeactivateWindow", c_transitionTime);
            }
        } else {
            go.SetActive(state);
        }
    }
}
