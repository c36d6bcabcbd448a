/*
 * Keeps one object alive across scenes that draws a loading image while a level loads, with static
 * helpers to fit textures and sprites to the screen.
 */
using UnityEngine;

public class LoadingPlane : MonoBehaviour
{
	public Texture m_loadingImage;
	
	private static LoadingPlane m_existingInstance;
	
	protected void Start()
	{
		// A copy that comes in with a later scene destroys itself, so the first instance survives.
		if (m_existingInstance)
		{
			Destroy(gameObject);
			return;
		}
		m_existingInstance = this;
		DontDestroyOnLoad(gameObject);
	}
	
	protected void OnGUI()
	{
		if (Application.isLoadingLevel && m_loadingImage)
		{
			DrawBackground(m_loadingImage, true);
		}
	}
	
	public static bool GetBackgroundRect(Texture image, bool fitByHeight, ref Rect rect)
	{
		if (!image)
		{
			return false;
		}
		
		float heightFactor = (float)image.height / (float)image.width;
		float screenHeightFactor = (float)Screen.height / (float)Screen.width;
		
		if (fitByHeight)
		{
			// This is a height in pixels: with the numbers above on a 1080-tall
			// screen it is 1080*0.75/0.5625 = 1440, centred vertically so it overflows top and
			// bottom.
			int height = (int)(Screen.height * heightFactor / screenHeightFactor);
			rect.Set(0.0f, (Screen.height - height) / 2, Screen.width, height);
		}
		else
		{
			// For example, a 1920x1080 screen and a 4:3 image give 1920*0.5625/0.75 = 1440 pixels
			// wide, centred with bars left and right.
			int width = (int)(Screen.width * screenHeightFactor / heightFactor);
			rect.Set((Screen.width - width) / 2, 0.0f, width, Screen.height);
		}
		return true;
	}
	
	public static Rect DrawBackground(Texture image, bool fitByHeight)
	{
		Rect rect = new Rect();
		
		if (GetBackgroundRect(image, fitByHeight, ref rect))
		{
			GUI.DrawTexture(rect, image);
		}
		
		return rect;
	}
	
	public static Rect SpriteToRect(Sprite sprite)
	{
		// Scales against a 768-high reference and flips y, because sprite rects count from the
		// bottom and GUI rects from the top.
		float scale = 768f / sprite.texture.height;
		
		return new Rect(sprite.rect.x * scale, (sprite.texture.height - sprite.rect.y -sprite.rect.height) * scale, sprite.rect.width * scale, sprite.rect.height * scale);
	}   
}
