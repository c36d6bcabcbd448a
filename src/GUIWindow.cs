/*
 * A background panel that fits m_background to the full screen height, centred horizontally, and
 * supplies the skin, depth, colour and matrix that controls on the same object draw with. Start
 * builds a matrix that moves to the panel and scales a 768-high design space to the screen, and
 * SetWindowTransition adds a zoom and fade on top of it. A window whose transform parent has a
 * GUIWindow uses that parent's colour and matrix, so nested windows fade with it.
 */
using UnityEngine;


public class GUIWindow : MonoBehaviour, GUIIDescriptable {

    private GUIWindow m_parent;

    // CONSTANTS
    const float c_screenHeight = 768.0f;
    const float c_scalingTransition = 1.25f;


    public int m_depth = 100;
    public GUISkin m_skin;
    public Texture m_background;
    public bool m_smoothTransition = true;
    public bool m_blockClick = true;

    private Rect m_panelNormalized = new Rect(0.0f, 0.0f, 1024.0f, c_screenHeight);
    private Matrix4x4 m_matrix = Matrix4x4.identity;

    private Rect m_panel = new Rect();
    private Matrix4x4 m_rtMatrix = Matrix4x4.identity;
    private Color m_rtColor = Color.white;

    public string Description {
        get {
            return string.Format("Window \"{0}\"", this.name);
        }
    }

    public int Depth {
        get;
        private set;
    }

    public GUISkin Skin {
        get;
        private set;
    }

    public Color Color {
        get {
            return m_parent ? m_parent.Color : m_rtColor;
        }
    }

    public Matrix4x4 Matrix {
        get {
            return m_parent ? m_parent.Matrix : m_rtMatrix;
        }
    }

    protected void Start() {
        // Without a background texture the window disables itself, and Start returns before the
        // matrix and Depth are set.
        if (!GUILoadingPlane.GetBackgroundRect(m_background, false, ref m_panel)) {
            Debug.LogWarning(string.Format("Background texture is not specified for object '{0}'", this.name),
                                            this.gameObject);
            this.gameObject.SetActive(false);
            return;
        }

        if (transform.parent) {
            m_parent = transform.parent.GetComponent<GUIWindow>();
        }

        m_matrix = Matrix4x4.TRS(
                        new Vector3(m_panel.x, m_panel.y),
                        Quaternion.identity,
                        new Vector3(Screen.height / c_screenHeight, Screen.height / c_screenHeight, 1));

        m_rtMatrix = m_matrix;

        // The design-space width follows the panel's aspect ratio: a 1440x1080 panel gives 768 *
        // 1440 / 1080 = 1024, which the scale of 1080/768 maps back to 1440 pixels.
        m_panelNormalized.width = (m_panelNormalized.height * m_panel.width) / m_panel.height;
        this.Depth = m_depth - 1;

        this.Skin = m_skin;
    }

    protected void OnGUI() {
        GUI.depth = m_depth;
        GUI.color = this.Color;
        GUI.matrix = this.Matrix;

        if (m_blockClick) {
            // An empty label-styled button covering the whole panel takes the mouse clicks on the
            // panel area.
            GUI.Button(m_panelNormalized, GUIContent.none, GUI.skin.label);
        }

        GUI.DrawTexture(m_panelNormalized, m_background);
    }

    public void SetWindowTransition(float value) {
        // The value runs from 0 to 1: at 0 the scale is 1.25, the offset is -0.125 of the screen
        // and alpha is 0, while at 1 the result is the plain matrix at full alpha. The offset
        // cancels the zoom's drift, so the screen centre stays fixed: W/2 * 1.25 - 0.125W = W/2.
        float localScale = c_scalingTransition - value * 0.25f;
        float localPos = -0.125f * (1f - value);

        Vector3 localScaleVec = new Vector3(localScale, localScale, 1f);
        Vector3 localPosVec = new Vector3(Screen.width * localPos, Screen.height * localPos, 0);

        m_rtColor = new Color(1f, 1f, 1f, value);
        m_rtMatrix = Matrix4x4.TRS(localPosVec, Quaternion.identity, localScaleVec) * m_matrix;
    }

    public void DeactivateWindow() {
        this.gameObject.SetActive(false);
    }

}
