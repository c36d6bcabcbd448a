/*
 * Draws an invisible clickable area over the rect of the m_position sprite and passes that
 * sprite's name to the callback, so a callback shared by several hotspots learns which one was
 * clicked.
 */
using UnityEngine;

public class GUIHollowButton : GUIControlBase, GUIIDescriptable {

    public GUICallbackBase m_callback;

    public string Description {
        get {
            return GUIButton.FormatDescription(this.m_position, m_callback as GUIIDescriptable);
        }
    }

    protected override void OnDrawContent() {
        if (GUI.Button(this.Content, GUIContent.none, TryGetCustomStyle(GUI.skin.label))) {
            if (m_callback)
                m_callback.OnCallback(this, this.m_position.name);
        }
    }
}
