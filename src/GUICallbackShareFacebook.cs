/*
 * Menu callback that posts a native screenshot through the Facebook helper singleton; ShareFBImage
 * is public and can also be called on its own.
 */
using UnityEngine;

public class GUICallbackShareFacebook : GUICallbackBase, IDescriptable
{
    public string Description
    {
        get { return "Share on Facebook"; }
    }

    public void ShareFBImage()
    {
        FacebookAndroidUseExample.Instance.PostNativeScreenshot();
    }

    public override void OnCallback(Component sender, string e)
    {
        ShareFBImage();
    }
}
