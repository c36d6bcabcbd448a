/*
 * A radio group that stores its selection in a string variable as the selected entry's label
 * value. A button is drawn as on when its label equals that value, so two entries with the same
 * label show as selected together.
 */
using UnityEngine;

[System.Serializable]
public class guiRadioButton_t : guiButtonBase_t {

    public GUICallbackBase m_callback;

    public LocalizedString m_label;

    public override string Label {
        get { return m_label; }
    }

    public override bool IsValid {
        get { return true; }
    }

    public override GUIIDescriptable Target {
        get { return m_callback as GUIIDescriptable; }
    }
}


public class GUIRadioButtonList : GUIListGenericBase<guiRadioButton_t> {

	public GUIVariableString m_value;

    public override void OnButtonCalculated(guiRadioButton_t button) {
    }

    public override void OnButtonPressed(guiRadioButton_t button) {
		if(button.m_callback)
            button.m_callback.OnCallback(this, button.m_label.m_value);

        if (m_value)
            m_value.Value = button.m_label.m_value;
	}

    public override bool IsButtonToggled(guiRadioButton_t button) {
        return m_value && button.m_label.m_value == m_value.Value;
    }
}
