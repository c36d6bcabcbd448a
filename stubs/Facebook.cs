// Stand-in for the Android/Facebook asset-store plug-in (SPFacebook, AndroidSocialGate, AndroidMessage),
// written from the project's calls. A sign-in and sharing service is not rebuilt. Declared here.
using System;
using System.Collections.Generic;
using UnityEngine;

public delegate void EventHandlerFunction();
public delegate void DataEventHandlerFunction(CEvent e);

public class CEvent {
    public object data { get; internal set; }
}

public class EventDispatcher : MonoBehaviour {
    public void addEventListener(string eventName, EventHandlerFunction handler) { }
    public void addEventListener(string eventName, DataEventHandlerFunction handler) { }
}

public class SA_Singleton<T> : EventDispatcher where T : MonoBehaviour {
    public static T instance { get { return null; } }
}

public enum FacebookProfileImageSize { square, small, normal, large }

public class FacebookUserInfo {
    public string id, name, first_name, username;
    public void LoadProfileImage(FacebookProfileImageSize size) { }
}

public class SPFacebook : SA_Singleton<SPFacebook> {
    public bool IsLoggedIn { get { return false; } }
    public FacebookUserInfo userInfo { get { return null; } }
    public List<FacebookUserInfo> friendsList { get { return new List<FacebookUserInfo>(); } }
    public void Init() { }
    public void Login(string scopes) { }
    public void Logout() { }
    public void LoadUserData() { }
    public void LoadFrientdsInfo(int limit) { }
    public void Post(string toId, string link, string linkName, string linkCaption, string linkDescription, string picture, string actionName, string actionLink, string reference) { }
    public void PostWithAuthCheck(string toId, string link, string linkName, string linkCaption, string linkDescription, string picture, string actionName, string actionLink, string reference) { }
    public void PostImage(string caption, Texture2D image) { }
    public void AppRequest(string message, string[] to, List<object> filters, string[] excludeIds, int? maxRecipients, string data, string title) { }
}

public class AndroidSocialGate {
    public static void StartShareIntent(string caption, string message, Texture2D texture, string packageNamePattern) { }
}

public class AndroidMessage {
    public static AndroidMessage Create(string title, string message) { return new AndroidMessage(); }
}
