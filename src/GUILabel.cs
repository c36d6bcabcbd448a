/*
 * Draws the localized text in Content with the label style or a custom style, and draws nothing
 * while the text is empty.
 */
using UnityEngine;

public class GUILabel : GUIControlBase {

    public LocalizedString m_label;

    protected override void OnDrawContent() {
        if (string.IsNullOrEmpty(m_label.m_value))
            return;

        GUI.Label(this.Content, m_label, TryGetCustomStyle(GUI.skin.label));
    }
}
