/*
 * A scrolling text area that, after m_autoScrollDelay seconds, scrolls down by m_autoScrollSpeed
 * pixels per second. When the user moves the scroll view, the speed is set to zero and automatic
 * scrolling stops.
 */
using UnityEngine;

public class GUITextArea : GUIControlBase {

    private Vector2 m_scroll;
    public Parameters m_parameters;

    
    public LocalizedString m_text;

    public LocalizedString Text {
        get {
            return m_text;
        }
        set {
            // Setting the text rewinds to the top but leaves the delay and speed as they are, so a
            // delay that has already run out does not start again.
            m_text = value;
            m_scroll = Vector2.zero;
        }
    }


    protected void Update() {
        if (m_parameters.m_autoScrollDelay > 0.0f) {
            // The delay field itself counts down, so it is used up only once for each instance.
            m_parameters.m_autoScrollDelay -= Time.deltaTime;
            return;
        }

        m_scroll.y += m_parameters.m_autoScrollSpeed * Time.deltaTime;
    }

    protected override void OnDrawContent() {
        GUI.BeginGroup(Content);
        Vector2 currentScroll = GUILayout.BeginScrollView(m_scroll, 
                                                          GUILayout.Width(Content.width), 
                                                          GUILayout.Height(Content.height));

        // Reset automatic scrolling
        if (currentScroll != m_scroll) {
            m_parameters.m_autoScrollSpeed = 0.0f;
            m_scroll = currentScroll;
        }

        GUILayout.Label(m_text, TryGetCustomStyle(GUI.skin.label));
        GUILayout.EndScrollView();
        GUI.EndGroup();
    }

    [System.Serializable]
    public class Parameters {
        public float m_autoScrollDelay;
        public float m_autoScrollSpeed;
    }
}
