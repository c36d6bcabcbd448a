/*
 * Drives the Facebook example in the Main scene. One test clicks through the options window to the
 * share button and reads the simulation log. The others call the example's methods directly and
 * check its static flags and the SPFacebook singleton's login state. StartMain clears the three
 * static flags before the scene starts, so each test sees only the flags its own calls set.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class FacebookTests {
    static FacebookAndroidUseExample StartMain() {
        FacebookAndroidUseExample.IsAuntifivated = FacebookAndroidUseExample.IsUserInfoLoaded = false;
        FacebookAndroidUseExample.IsFrindsInfoLoaded = false;
        Game.Start("Main");
        return FacebookAndroidUseExample.Instance;
    }

    /// <summary>
    /// True when any log line contains the text anywhere, not only when a line matches it exactly.
    /// </summary>
    static bool Logged(string text) { return Simulation.Log.Any(l => l.Contains(text)); }

    [Fact]
    public void ShareButtonSharesAScreenshotOfTheScreen() {
        Game.Start("Main");
        Game.Play("click 914 50", "wait 1", "click 322 98");  // Options, then Share in the options window
        Assert.True(Logged("message box \"Facebook\": Please Wait"));
        Assert.True(Logged("share intent \"Hello Share Intent\" \"This is my text to share\" image 1024x768 to apps matching 'face'"));
    }

    [Fact]
    public void ConnectLogsInThenOut() {
        FacebookAndroidUseExample fb = StartMain();
        fb.Connect();
        Assert.True(FacebookAndroidUseExample.IsAuntifivated);
        Assert.True(SA_Singleton<SPFacebook>.instance.IsLoggedIn);
        fb.LoadUserData();
        Assert.True(FacebookAndroidUseExample.IsUserInfoLoaded);
        // Connect toggles: the second call logs out and also clears the user-info flag that
        // LoadUserData set.
        fb.Connect();
        Assert.False(FacebookAndroidUseExample.IsAuntifivated);
        Assert.False(FacebookAndroidUseExample.IsUserInfoLoaded);
        Assert.False(SA_Singleton<SPFacebook>.instance.IsLoggedIn);
    }

    [Fact]
    public void DataAndPostsNeedALogin() {
        FacebookAndroidUseExample fb = StartMain();
        fb.LoadUserData();
        fb.LoadFriends();
        fb.PostMessage();
        Assert.False(FacebookAndroidUseExample.IsUserInfoLoaded);
        Assert.False(FacebookAndroidUseExample.IsFrindsInfoLoaded);
        Assert.True(Logged("user data load failed") && Logged("friends data load failed") && Logged("post failed"));
        // PostWithAuthCheck logs in where PostMessage only failed, and the later LoadFriends
        // succeeds, so the login lasts past the call that made it.
        fb.PostWithAuthCheck();
        Assert.True(FacebookAndroidUseExample.IsAuntifivated);
        fb.LoadFriends();
        Assert.True(FacebookAndroidUseExample.IsFrindsInfoLoaded);
    }

    [Fact]
    public void FocusLostStopsTimeAndRegainedRestoresIt() {
        StartMain();
        // Losing focus pauses the game by setting Time.timeScale to 0, and regaining focus sets it
        // back to 1.
        Simulation.SetFocus(false);
        Assert.Equal(0f, Time.timeScale);
        Simulation.SetFocus(true);
        Assert.Equal(1f, Time.timeScale);
    }
}
