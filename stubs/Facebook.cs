// Stand-in for the Android/Facebook asset-store plug-in (SPFacebook, AndroidSocialGate, AndroidMessage),
// written from the project's calls. A sign-in and sharing service is not rebuilt: the stand-in keeps
// what was asked (session, placeholder user, empty friends list), prints each request and answers at
// once with the events the callers listen for. It signs in no one and shares nothing.
using System;
using System.Collections.Generic;
using UnityEngine;

public delegate void EventHandlerFunction();
public delegate void DataEventHandlerFunction(CEvent e);

public class CEvent {
    public object data { get; internal set; }
}

/// <summary>Listeners by event name, with or without the event's data.</summary>
public class EventDispatcher : MonoBehaviour {
    readonly Dictionary<string, List<Delegate>> m_listeners = new Dictionary<string, List<Delegate>>();

    public void addEventListener(string eventName, EventHandlerFunction handler) { Listen(eventName, handler); }
    public void addEventListener(string eventName, DataEventHandlerFunction handler) { Listen(eventName, handler); }

    void Listen(string eventName, Delegate handler) {
        if (!m_listeners.TryGetValue(eventName, out List<Delegate> list)) m_listeners[eventName] = list = new List<Delegate>();
        list.Add(handler);
    }

    /// <summary>Calls every listener of the event, in the order they were added.</summary>
    protected void dispatch(string eventName, object data = null) {
        Debug.Log(GetType().Name + " event " + eventName + (data == null ? "" : " (" + data + ")"));
        if (!m_listeners.TryGetValue(eventName, out List<Delegate> list)) return;
        foreach (Delegate d in list.ToArray()) {
            if (d is DataEventHandlerFunction withData) withData(new CEvent { data = data });
            else ((EventHandlerFunction)d)();
        }
    }
}

/// <summary>The one component of type T: found in the scene or made on first use, kept across loads.</summary>
public class SA_Singleton<T> : EventDispatcher where T : MonoBehaviour {
    static T s_instance;
    public static T instance {
        get {
            if (s_instance == null) s_instance = FindObjectOfType<T>();
            if (s_instance == null) {
                var go = new GameObject(typeof(T).Name);
                DontDestroyOnLoad(go);
                s_instance = go.AddComponent<T>();
            }
            return s_instance;
        }
    }
}

public enum FacebookProfileImageSize { square, small, normal, large }

public class FacebookUserInfo {
    public string id;
    public void LoadProfileImage(FacebookProfileImageSize size) {
        Debug.Log("Facebook plug-in: profile image (" + size + ") of user " + id + " requested");
    }
}

public class SPFacebook : SA_Singleton<SPFacebook> {
    bool m_inited, m_loggedIn;
    FacebookUserInfo m_user;
    readonly List<FacebookUserInfo> m_friends = new List<FacebookUserInfo>();

    public bool IsLoggedIn { get { return m_loggedIn; } }
    public FacebookUserInfo userInfo { get { return m_user; } }
    public List<FacebookUserInfo> friendsList { get { return m_friends; } }

    static void Print(string line) { Debug.Log("Facebook plug-in: " + line); }

    public void Init() {
        Print("init");
        m_inited = true;
        dispatch("facebook_inited");
    }

    public void Login(string scopes) {
        Print("login with permissions " + scopes + (m_inited ? "" : " (not inited)"));
        m_loggedIn = true;
        dispatch("authentication_succeeded");
    }

    public void Logout() {
        Print("logout");
        m_loggedIn = false;
        m_user = null;
        m_friends.Clear();
    }

    /// <summary>The user is a placeholder: no account is signed in.</summary>
    public void LoadUserData() {
        Print("load user data");
        if (!m_loggedIn) { dispatch("user_data_failed_to_load"); return; }
        m_user = new FacebookUserInfo { id = "0" };
        dispatch("user_data_loaded");
    }

    /// <summary>No friends are invented: the list stays empty.</summary>
    public void LoadFrientdsInfo(int limit) {
        Print("load friends, at most " + limit);
        if (!m_loggedIn) { dispatch("friends_failed_to_load"); return; }
        m_friends.Clear();
        dispatch("friends_data_loaded");
    }

    public void Post(string toId, string link, string linkName, string linkCaption, string linkDescription, string picture, string actionName, string actionLink, string reference) {
        Print("post to '" + toId + "': " + link + " \"" + linkName + "\" \"" + linkCaption + "\" \"" + linkDescription + "\" picture " + picture);
        Answer("post");
    }

    /// <summary>Logs in first (with the permission to publish) when no one is logged in.</summary>
    public void PostWithAuthCheck(string toId, string link, string linkName, string linkCaption, string linkDescription, string picture, string actionName, string actionLink, string reference) {
        if (!m_loggedIn) Login("publish_actions");
        Post(toId, link, linkName, linkCaption, linkDescription, picture, actionName, actionLink, reference);
    }

    public void PostImage(string caption, Texture2D image) {
        Print("post image \"" + caption + "\" " + Size(image));
        Answer("post");
    }

    public void AppRequest(string message, string[] to, List<object> filters, string[] excludeIds, int? maxRecipients, string data, string title) {
        Print("app request \"" + message + "\" to " + (to == null ? "friends the user picks" : string.Join(",", to)) + " title \"" + title + "\"");
    }

    void Answer(string action) {
        if (!m_loggedIn) Print(action + " refused: not logged in");
        dispatch(m_loggedIn ? action + "_succeeded" : action + "_failed");
    }

    /// <summary>Unity's focus message, handed on to the listeners as the game's focus.</summary>
    void OnApplicationFocus(bool focus) { dispatch("game_focus_changed", focus); }

    internal static string Size(Texture2D image) { return image == null ? "no image" : "image " + image.width + "x" + image.height; }
}

public class AndroidSocialGate {
    public static void StartShareIntent(string caption, string message, Texture2D texture, string packageNamePattern) {
        Debug.Log("Android plug-in: share intent \"" + caption + "\" \"" + message + "\" " + SPFacebook.Size(texture) +
                  " to apps matching '" + packageNamePattern + "'");
    }
}

public class AndroidMessage {
    public static AndroidMessage Create(string title, string message) {
        Debug.Log("Android plug-in: message box \"" + title + "\": " + message);
        return new AndroidMessage();
    }
}

namespace UnityEngine {
public static partial class Simulation {
    /// <summary>The player's window gains or loses focus: OnApplicationFocus goes to every live behaviour.</summary>
    public static void SetFocus(bool focus) {
        foreach (MonoBehaviour b in LiveBehaviours()) Messages.Send(b, "OnApplicationFocus", focus, true);
    }
}
}
