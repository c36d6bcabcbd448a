/*
 * Tab buttons that each show one GUIWindow and hide the one shown before. In Awake the first entry
 * that has a tab stays active and every later tab is deactivated; m_activeTab then tracks the
 * visible tab.
 */
using UnityEngine;

[System.Serializable]
public class guiTabButton_t : guiButtonBase_t {

    public GUIWindow m_tab;

    public LocalizedString m_label;

    public override string Label {
        get { return m_label; }
    }

    public override bool IsValid {
        get { return m_tab; }
    }

    public override GUIIDescriptable Target {
        get { return m_tab; }
    }
}

public class GUITabButtonList : GUIListGenericBase<guiTabButton_t> {

    private GameObject m_activeTab = null;

    public override void OnButtonCalculated(guiTabButton_t button) {
        if (button.m_tab) {
            button.m_tab.gameObject.SetActive(!m_activeTab);
            m_activeTab = m_activeTab ? m_activeTab : button.m_tab.gameObject;
        }
    }

    public override void OnButtonPressed(guiTabButton_t button) {
        m_activeTab.SetActive(false);
        button.m_tab.gameObject.SetActive(true);
        m_activeTab = button.m_tab.gameObject;
    }

    public override bool IsButtonToggled(guiTabButton_t button) {
        // No tab is ever drawn as pressed, so every click counts as a change; entries without a
        // tab are ignored through IsValid.
        return false;
    }
}
