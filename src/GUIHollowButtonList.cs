/*
 * A set of invisible hotspots, one for each sprite in m_positions, and each reports its sprite's
 * name to a shared callback when clicked. m_rects is built once in Awake and uses the same indices
 * as m_positions.
 */
using UnityEngine;
using System;

public class GUIHollowButtonList : GUIControlBase, GUIIDescriptable {

    public GUICallbackBase m_callback;

    public Sprite[] m_positions;
    public bool m_preheat = true;

    private Rect[] m_rects;

    public string Description {
        get {
            return GUIButton.FormatDescription(string.Format("{0} buttons", m_positions.Length),
                                               m_callback as GUIIDescriptable);
        }
    }

    protected void Awake() {
        m_rects = Array.ConvertAll(m_positions, x => GUILoadingPlane.SpriteToRect(x));

        // Preheat lists for first element
        if (m_positions.Length > 0 && m_callback != null && m_preheat)
            m_callback.OnCallback(this, m_positions[0].name);
    }

    protected override void OnDrawContent() {
        GUIStyle style = TryGetCustomStyle(GUI.skin.label);

        for (int i = 0; i < m_rects.Length; ++i)
            if (GUI.Button(m_rects[i], GUIContent.none, style))
                if (m_callback)
                    m_callback.OnCallback(this, m_positions[i].name);
    }


}
