/*
 * A list of toggle-style buttons in which each entry may fire a callback and flip a bound boolean
 * variable; that variable's value also decides whether the entry is drawn as pressed.
 */
using UnityEngine;

[System.Serializable]
public class guiButton_t : guiButtonBase_t {

    public GUICallbackBase m_callback;
    public GUIVariableBool m_value;

    public LocalizedString m_label;

    public override string Label {
        get { return m_label; }
    }

    public override bool IsValid {
        get { return true; }
    }

    public override GUIIDescriptable Target {
        get {
            return m_value ? (GUIIDescriptable)m_value :
                             m_callback as GUIIDescriptable;
        }
    }
}


public class GUIButtonList : GUIListGenericBase<guiButton_t> {

    public override void OnButtonCalculated(guiButton_t button) {
    }

    public override void OnButtonPressed(guiButton_t button) {
        // The callback runs before the variable flips, so a callback that reads the variable still
        // sees its old value.
        if (button.m_callback)
            button.m_callback.OnCallback(this, button.m_label.m_value);

        if (button.m_value)
            button.m_value.Value = !button.m_value.Value;
    }

    public override bool IsButtonToggled(guiButton_t button) {
        // An entry without a bound variable always reports false, so every click on it counts as a
        // change and reaches OnButtonPressed.
        return button.m_value && button.m_value.Value;
    }

}
