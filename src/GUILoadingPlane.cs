/*
 * Keeps one instance alive across scene loads that draws m_loadingImage while a level is loading.
 * It also provides static helpers that fit a texture to the screen and convert sprite rects into
 * GUI rects in a 768-high space.
 */
using UnityEngine;

public class GUILoadingPlane : MonoBehaviour {

    public Texture m_loadingImage;

    // Singleton
    private static GUILoadingPlane m_existingInstance;

    protected void Start() {
        // Any later instance destroys its own object, so only the first one draws.
        if (m_existingInstance) {
            Destroy(this.gameObject);
        } else {
            m_existingInstance = this;
            DontDestroyOnLoad(this.gameObject);
        }
    }

    protected void OnGUI() {
        if (Application.isLoadingLevel && m_loadingImage) {
            GUILoadingPlane.DrawBackground(m_loadingImage, true);
        }
    }


    // ==============================================================
    #region Static

    public static bool GetBackgroundRect(Texture image, bool fitByHeight, ref Rect rect) {
        if (!image)
            return false;

        float imgDist = (float)image.height / (float)image.width;
        float scrDist = (float)Screen.height / (float)Screen.width;

        if (fitByHeight) { 
            // The height: full screen width, vertically centred. On a 16:9
            // 1920x1080 screen with a 4:3 image it gives 1080*0.75/0.5625 = 1440.
            int height = (int)(Screen.height * imgDist / scrDist);
            rect.Set(0, (Screen.height - height) / 2, Screen.width, height);
        } else { 
            // The width: full screen height, horizontally centred. Same
            // example: 1920*0.5625/0.75 = 1440 wide, offset 240.
            int width = (int)(Screen.width * scrDist / imgDist);
            rect.Set((Screen.width - width) / 2, 0, width, Screen.height);
        }

        return true;
    }

    public static Rect DrawBackground(Texture image, bool fitByHeight) {
        Rect rect = new Rect();

        if (GUILoadingPlane.GetBackgroundRect(image, fitByHeight, ref rect))
            GUI.DrawTexture(rect, image);

        return rect;
    }

    public static Rect SpriteToRect(Sprite sprite) {
        if (!sprite)
            return new Rect();

        // Sprite rects start at the texture's bottom-left and GUI rects at the top-left, so y is
        // flipped, and everything is scaled so that the texture's full height maps to 768. For
        // example, a 1536-high texture with sprite rect (100, 200, 300, 150) gives (50, 593, 150,
        // 75).
        float scale = 768f / sprite.texture.height;

        return new Rect(
            sprite.rect.x * scale,
            (sprite.texture.height - sprite.rect.y - sprite.rect.height) * scale,
            sprite.rect.width * scale,
            sprite.rect.height * scale);
    }
    #endregion
}
