/*
 * Base class for GUI controls placed on an object that has a GUIWindow. Start turns the m_position
 * sprite into a rect in the window's 768-high design space. Each OnGUI call copies the window's
 * skin, depth, matrix and colour before calling the subclass's OnDrawContent, so controls move,
 * scale and fade with their window.
 */
using UnityEngine;

[RequireComponent(typeof(GUIWindow))]
public class GUIControlBase : MonoBehaviour {

    private GUIWindow m_window;
    private Rect m_rect;

    public guiComponentName_t m_name;
    public Sprite m_position;
    public string m_customStyle;

    public Rect Content {
        get { return m_rect; }
    }


    protected void Start() {
        if (m_position)
            m_rect = GUILoadingPlane.SpriteToRect(m_position);

        m_window = GetComponent<GUIWindow>();
    }

    protected void OnGUI() {
        GUI.skin = m_window.Skin;
        GUI.depth = m_window.Depth;
        GUI.matrix = m_window.Matrix;
        GUI.color = m_window.Color;

        OnDrawContent();
    }

    protected virtual void OnDrawContent() {
        /* Do content */
    }

    public void SetContent(Sprite content) {
        m_rect = GUILoadingPlane.SpriteToRect(content);
    }

    public GUIStyle TryGetCustomStyle(GUIStyle defaultStyle) {
        // A custom style name, once set, always wins; it is looked up in the skin that OnGUI has
        // just taken from the window.
        return string.IsNullOrEmpty(m_customStyle) ? defaultStyle :
                                                     GUI.skin.FindStyle(m_customStyle);
    }

    public GUIStyle TryGetCustomStyle(string defaultStyle) {
        return TryGetCustomStyle(GUI.skin.FindStyle(defaultStyle));
    }

}
