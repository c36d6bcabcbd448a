/*
 * A checkbox control drawn with the button style and bound to an optional boolean variable and
 * callback; its static FormatDescription helpers produce the same text as GUIButton's.
 */
using UnityEngine;

public class GUICheckbox : GUIControlBase, GUIIDescriptable {

    public LocalizedString m_label;
    public GUICallbackBase m_callback;
    public GUIVariableBool m_value;

    public string Description {
        get { return GUIButton.FormatDescription(m_position, m_callback as GUIIDescriptable); }
    }

    public static string FormatDescription(Sprite sprite, GUIIDescriptable descriptable) {
        if (!sprite || descriptable == null)
            return string.Empty;

        return FormatDescription(sprite, descriptable.Description);
    }

    public static string FormatDescription(string spriteName, GUIIDescriptable descriptable) {
        if (descriptable == null)
            return string.Empty;

        return FormatDescription(spriteName, descriptable.Description);
    }

    public static string FormatDescription(Sprite sprite, string description) {
        if (!sprite)
            return string.Empty;

        return FormatDescription(sprite.name, description);
    }

    public static string FormatDescription(string spriteName, string description) {
        return string.Format("{0}  {2}  {1} ", spriteName, description, '\u25b6');
    }

    protected override void OnDrawContent() {
        bool current = GUI.Toggle(this.Content, m_value && m_value.Value, m_label, TryGetCustomStyle(GUI.skin.button));

        // A click makes the drawn state differ from the stored one, and the stored value is then
        // flipped rather than set to current. With no bound variable the box always shows
        // unchecked and each click still fires the callback, so it acts as a plain button.
        if (current != (m_value && m_value.Value)) {
            if (m_callback)
                m_callback.OnCallback(this, m_label.m_value);

            if (m_value)
                m_value.Value = !m_value.Value;
        }
    }
}
