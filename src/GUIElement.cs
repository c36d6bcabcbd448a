/*
 * Immediate-mode GUI widgets placed by screen fractions. Init turns position, content size and
 * alignment into a pixel Rect, and Draw renders it on each OnGUI pass. Images scale by scale and
 * GlobalInformation.RefDim, while text takes a named style from GUIStyleManager. A button pairs a
 * clickable image with a text label and reports a click only while active. Init records the first
 * position it sees, so callers can move an element relative to that point and call Init again.
 */
using System.Xml.Serialization;
using UnityEngine;

[System.Serializable]
public abstract class GUIElement
{
	/// <summary>
	/// (-1,-1) means "not yet recorded"; the first Init replaces it with position, and later Init
	/// calls keep that first value.
	/// </summary>
	[HideInInspector] public Vector2 originalPosition = new Vector2(-1, -1);
	public Vector2 position;
	protected Rect rect;
    protected GUIContent content;
    public abstract void Init();
    public abstract bool Draw();
}

[System.Serializable]
public class GUIElement_Button
{
	public GUIElement_Image image;
	public GUIElement_Text text;
	public string gamedata;
	bool clicked;
	public bool active = true;

	public void Init ()
	{
		image.Init();
		text.Init();
	}
	
	public bool Draw ()
	{
		// Only the image takes clicks; the text is drawn over it as a plain label.
		clicked = image.Draw();
		text.Draw();
		if(active && clicked){
			clicked=false;
			return true;
		}
		return false;
	}
}

[System.Serializable]
public class GUIElement_Image : GUIElement
{
	public Texture image;
	public float scale = 1;
	public Alignment alignment;
	bool active;

	public void SetImage (Texture image)
	{
		this.image = image;
		Init();
	}

	public override void Init ()
	{
		if(originalPosition == new Vector2(-1,-1)){
			originalPosition = position;
		}
		if(image != null){
			content = new GUIContent(image);
			Vector2 tsize = GUIStyleManager.Instance.imageStyle.CalcSize(content);

			// Example: a 100x40 texture with scale 1.5 and RefDim 0.8 becomes 120x48, with each
			// side truncated to whole pixels.
			tsize.x = (int)(tsize.x*scale * GlobalInformation.RefDim);
			tsize.y = (int)(tsize.y*scale * GlobalInformation.RefDim);
			// position is a fraction of the screen; (0.5, 0.25) on an 800x600 screen puts the
			// corner at (400, 150).
			rect = new Rect(Screen.width*position.x, Screen.height*position.y, tsize.x, tsize.y);
			switch(alignment)
			{
				case Alignment.LeftAlign:
					break;
				case  Alignment.Center:
					rect.x -=tsize.x*0.5f;
					rect.y -=tsize.y*0.5f;
					break;
				// RightAlign shifts both axes, so position becomes the bottom-right corner.
				case Alignment.RightAlign:
					rect.x-=tsize.x;
					rect.y-=tsize.y;
					break;
			}
			active = true;
		}
		else{
			// With no texture the image is neither drawn nor clickable.
			active = false;
		}
	}

	public override bool Draw ()
	{
		if(active)
		{
			if(GUI.Button(rect, content, GUIStyleManager.Instance.imageStyle))
				return true;
		}
		return false;
	}
}

[System.Serializable]
public class GUIElement_Text : GUIElement
{
	public string text;
	public string styleName;
	public Alignment alignment;
	private GUIStyle style;
	string internalText;

	public void SetText (string newText)
	{
		// Turns literal two-character \n sequences into real line breaks.
		newText = newText.Replace("\\n", "\n");
		internalText = newText;
		Init();

	}

	public override void Init ()
	{
		// internalText is null only before the first Init or SetText, so the serialized text is
		// converted and used once. After SetText, later Init calls keep the new text.
		if(internalText == null)
		{
			text = text.Replace("\\n", "\n");
			internalText = text;
		}
		if(style == null)
		{
			style = GUIStyleManager.Instance.GetStyle(styleName);
		}
		if(originalPosition == new Vector2(-1,-1)){
			originalPosition = position;
		}
		content = new GUIContent(internalText);
		Vector2 tsize = style.CalcSize(content);

		rect = new Rect(Screen.width*position.x, Screen.height*position.y, tsize.x, tsize.y);
		switch(alignment)
		{
			case Alignment.LeftAlign:
				break;
			case Alignment.Center:
				rect.x-=tsize.x*0.5f;
				rect.y-=tsize.y*0.5f;
				break;
			case Alignment.RightAlign:
				rect.x-=tsize.x;
				rect.y-=tsize.y;
				break;
		}
	}
	
	public override bool Draw ()
	{
		
		GUI.Label(rect, content, style);
		// Labels never report clicks.
		return false;
	}
}
