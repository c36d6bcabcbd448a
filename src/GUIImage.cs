/*
 * Draws a texture as a label-styled button that calls its callback with an empty string when
 * clicked.
 */
using UnityEngine;

public class GUIImage : GUIControlBase, GUIIDescriptable {

    public GUICallbackBase m_callback;
    public Texture m_image;
    public bool m_stretch;

    public string Description {
        get {
            return GUIButton.FormatDescription(m_position, m_callback as GUIIDescriptable);
        }
    }

    protected override void OnDrawContent() {
        if (!m_image)
            return;

        Rect imgRect;

        if (m_stretch)
            imgRect = Content;
        else
            imgRect = new Rect(Content.center.x - m_image.width * 0.5f,
                               Content.center.y - m_image.height * 0.5f,
                               m_image.width,
                               m_image.height);

        if (GUI.Button(imgRect, m_image, GUI.skin.label))
            if (m_callback)
                m_callback.OnCallback(this, "");
    }
}
