/*
 * Shared logic for lists of toggle-style buttons. guiButtonBase_t holds one entry's sprite, label
 * and validity, and GUIListGenericBase draws the entries, detects clicks and hands them to three
 * hooks that subclasses implement. OnButtonCalculated runs once per entry in Awake,
 * IsButtonToggled supplies the state each entry is drawn with, and OnButtonPressed reacts to a
 * click. The base class stores no toggle state of its own, so only the hooks decide what a click
 * changes.
 */
using UnityEngine;

public abstract class guiButtonBase_t : GUIIDescriptable {

    public guiComponentName_t m_name;
    public Sprite m_position;

    public string Description {
        get {
            return GUIButton.FormatDescription(this.Position, this.Target);
        }
    }

    public abstract string Label {
        get;
    }

    public abstract bool IsValid {
        get;
    }

    public abstract GUIIDescriptable Target {
        get;
    }


    protected string Position {
        get { return m_position ? m_position.name : "Parent"; }
    }

    public Rect Content {
        get;
        private set;
    }

    public bool HasPosition {
        get { return m_position; }
    }

    // METHODS

    public void CalculateContent() {
        // A missing sprite gives an empty rect, which matters only when the list is drawn with
        // arrangement None.
        Content = GUILoadingPlane.SpriteToRect(m_position);
    }
}

[AddComponentMenu("")]
public abstract class GUIListGenericBase<T> : GUIControlBase, GUIIDescriptable, GUIIDescriptableList
                                              where T : guiButtonBase_t
{

	public T[] m_buttons;
	public abstract void OnButtonPressed(T button);
    public abstract void OnButtonCalculated(T button);
    public abstract bool IsButtonToggled(T button);

	public guiArrange_t m_arrange = guiArrange_t.Horizontally;


    // Description

    public string Description {
        get {
            if (m_buttons == null)
                return string.Empty;

            return GUIButton.FormatDescription(m_position,
                                               string.Format("{0} buttons", m_buttons.Length));
         }
    }

	public void Awake()
	{
        // Content is computed before the hook runs, so OnButtonCalculated can rely on it; entries
        // are visited in array order, which GUITabButtonList relies on to pick its first tab.
        foreach (T button in m_buttons) {
            button.CalculateContent();
            OnButtonCalculated(button);
        }
	}
	
	protected override void OnDrawContent () {
        GUIStyle buttonStyle = TryGetCustomStyle(GUI.skin.button);

        if (m_arrange != guiArrange_t.None) {
            // The group makes layout coordinates local to Content, and the flexible spaces before
            // and after every entry spread the buttons evenly along the chosen axis.
            GUI.BeginGroup(this.Content);
            switch (m_arrange) {
                case guiArrange_t.Horizontally:
                    GUILayout.BeginHorizontal(GUILayout.Width(this.Content.width),
                                              GUILayout.Height(this.Content.height));
                    break;
                case guiArrange_t.Vertically:
                    GUILayout.BeginVertical(GUILayout.Width(this.Content.width),
                                            GUILayout.Height(this.Content.height));
                    break;
            }

            GUILayout.FlexibleSpace();
            for (int i = 0; i < m_buttons.Length; ++i) {
                T button = m_buttons[i];
                bool state = GUILayout.Toggle(IsButtonToggled(button), button.Label, buttonStyle);

                // The toggle's return value is used only to detect a click: because the drawn
                // state comes from the hook, a click always differs from it, and entries whose
                // IsValid is false ignore the click.
                if (state != IsButtonToggled(button)) {
                    if (button.IsValid)
                        OnButtonPressed(button);
                }

                GUILayout.FlexibleSpace();
            }

            switch (m_arrange) {
                case guiArrange_t.Horizontally:
                    GUILayout.EndHorizontal();
                    break;
                case guiArrange_t.Vertically:
                    GUILayout.EndVertical();
                    break;
            }
            GUI.EndGroup();
        } else {
            for (int i = 0; i < m_buttons.Length; ++i) {
                T button = m_buttons[i];
                // With arrangement None, each entry sits at its own sprite's rect instead of being
                // laid out.
                bool state = GUI.Toggle(button.Content, IsButtonToggled(button), button.Label, buttonStyle);

                if (state != IsButtonToggled(button)) {
                    if (button.IsValid)
                        OnButtonPressed(button);
                }

                GUILayout.FlexibleSpace();
            }
        }
    } // End of drawing

    public GUIIDescriptable GetDescriptable(int index) {
        // An index past the end returns null instead of throwing.
        if (index >= m_buttons.Length)
            return null;

        return m_buttons[index];
    }
}
