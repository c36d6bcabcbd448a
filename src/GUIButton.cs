/*
 * A button control whose click passes the label's m_value to an optional callback; its static
 * helpers build the one-line description strings that the other controls reuse.
 */
using UnityEngine;

public class GUIButton : GUIControlBase, GUIIDescriptable {

    public LocalizedString m_label;
    public GUICallbackBase m_callback;

    public string Description {
        get {
            return GUIButton.FormatDescription(m_position, m_callback as GUIIDescriptable);
        }
    }

    #region Static

    // STATICS
    public static string FormatDescription(Sprite sprite, GUIIDescriptable descriptable) {
        // The overloads all funnel into the string/string form: a missing sprite or descriptable
        // gives an empty string, otherwise the sprite's name and the target's Description are
        // used.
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
        // The format reorders its arguments: sprite name "Play" and description "Open menu" give
        // "Play", two spaces, the U+25B6 arrow, two spaces, "Open menu" and one trailing space.
        return string.Format("{0}  {2}  {1} ", spriteName, description, '\u25b6');
    }

    #endregion

    protected override void OnDrawContent() {
        if (GUI.Button(this.Content, m_label, TryGetCustomStyle(GUI.skin.button))) {
            if (m_callback)
                m_callback.OnCallback(this, m_label.m_value);
        }
    }
}
