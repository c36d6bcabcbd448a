////////////////////////////////////////////////////////////////////////////////
//  
// This script shows you basic use of Facebook Manager
// 
//
////////////////////////////////////////////////////////////////////////////////

using UnityEngine;
using System.Collections;

public class FacebookAndroidUseExample : MonoBehaviour {

	/// <summary>
	/// These are static flags shared by every instance. The handlers below set them and LogOut
	/// clears them.
	/// </summary>
	public static bool IsUserInfoLoaded = false;
    public static bool IsFrindsInfoLoaded = false;
    public static bool IsAuntifivated = false;

	

	private static FacebookAndroidUseExample _instance = null;

	/// <summary>
	/// Finds the scene's instance, or creates a GameObject with this component when none exists. A
	/// newly added component runs Awake and registers its listeners.
	/// </summary>
	public  static FacebookAndroidUseExample Instance {
		get {
			if ( _instance == null ) {
				_instance = FindObjectOfType( typeof( FacebookAndroidUseExample ) ) as FacebookAndroidUseExample;
				
				if ( _instance == null ) {
					GameObject go = new GameObject( "FacebookAndroidManager" );
					_instance = go.AddComponent( typeof( FacebookAndroidUseExample ) ) as FacebookAndroidUseExample;
                   
				}
			}
			
			return _instance;
		}
	}



	// Use this for initialization
	void Awake() {


        //We should subscribe to events
        SA_Singleton<SPFacebook>.instance.addEventListener("facebook_inited", OnInit);

		SA_Singleton<SPFacebook>.instance.addEventListener ("authentication_succeeded", OnAuth);

		SA_Singleton<SPFacebook>.instance.addEventListener ("user_data_loaded", OnUserDataLoaded);
		SA_Singleton<SPFacebook>.instance.addEventListener ("user_data_failed_to_load", OnUserDataLoadFailed);
		
		SA_Singleton<SPFacebook>.instance.addEventListener ("friends_data_loaded", OnFriendsDataLoaded);
		SA_Singleton<SPFacebook>.instance.addEventListener ("friends_failed_to_load", OnFriendDataLoadFailed);


		SA_Singleton<SPFacebook>.instance.addEventListener ("post_failed", OnPostFailed);
		SA_Singleton<SPFacebook>.instance.addEventListener ("post_succeeded", OnPost);


		SA_Singleton<SPFacebook>.instance.addEventListener("game_focus_changed", OnFocusChanged);
        // Init is called only after every listener is registered, so the facebook_inited event
        // reaches OnInit.
        SA_Singleton<SPFacebook>.instance.Init();
	}





    public void PostWithAuthCheck() {
        SA_Singleton<SPFacebook>.instance.PostWithAuthCheck(string.Empty,
            "https://example.com/myapp/?storyID=thelarch",
            "The Larch",
            "I thought up a witty tagline about larches",
            "There are a lot of larch trees around here, aren't there?",
            "https://example.com/myapp/assets/1/larch.jpg",
            string.Empty,
            string.Empty,
            string.Empty
            );

    }

    public void PostNativeScreenshot() {
        StartCoroutine(PostFBScreenshot());         
    }


    public void PostImage( Texture2D image ) {
        // Shares the given texture with fixed sample text through
        // AndroidSocialGate.StartShareIntent.
        AndroidSocialGate.StartShareIntent("Hello Share Intent", "This is my text to share",  image, "face");     
    }


    IEnumerator PostFBScreenshot() {

        // Waiting for the end of the frame lets ReadPixels copy the fully rendered screen. The
        // copied texture is then passed to the share intent.
        yield return new WaitForEndOfFrame();
        int width = Screen.width;
        int height = Screen.height;
        Texture2D tex = new Texture2D(width, height, TextureFormat.RGB24, false);
        // Read screen contents into the texture
        tex.ReadPixels(new Rect(0, 0, width, height), 0, 0);
        tex.Apply();   
        AndroidMessage.Create ("Facebook", "Please Wait");



        AndroidSocialGate.StartShareIntent("Hello Share Intent", "This is my text to share",  tex, "face");


        // The texture is destroyed in the same frame that the share intent is started with it.
        Destroy (tex);
    }    


    public void Connect() {
          // Logs in when the authenticated flag is false and logs out otherwise. The flag becomes
          // true only through OnAuth, so a login request alone doesn't flip it.
          if(!IsAuntifivated) {
               SA_Singleton<SPFacebook>.instance.Login("email,publish_actions");
                Debug.Log("Log in...");
           } else {
                LogOut();
               Debug.Log("Logged out");
           }
    }
    
    public void LoadUserData() {           
            SA_Singleton<SPFacebook>.instance.LoadUserData();
            Debug.Log("Loadin user data..");
    }

    /// <summary>
    /// Posts the same fixed sample content as PostWithAuthCheck, but calls Post directly.
    /// </summary>
    public void PostMessage() {
        SA_Singleton<SPFacebook>.instance.Post(string.Empty,
              "https://example.com/myapp/?storyID=thelarch",
              "The Larch",
              "I thought up a witty tagline about larches",
              "There are a lot of larch trees around here, aren't there?",
              "https://example.com/myapp/assets/1/larch.jpg",
              string.Empty,
              string.Empty,
              string.Empty
              );
    }
    
    public void PostScreehShot() {
        StartCoroutine(PostScreenshot());         
    }
    
    public void LoadFriends() {
        SA_Singleton<SPFacebook>.instance.LoadFrientdsInfo(5);            
    }

    public void AppRequest() {
        // Sends an app request with a fixed message and every optional argument null or empty.
        SA_Singleton<SPFacebook>.instance.AppRequest(
            "Come play this great game!",
            null,
            null,
            null,
            null,
            string.Empty,
            string.Empty
            );   
    }




    /// <summary>
    /// Stops game time while the app lacks focus and restores normal speed when focus returns. The
    /// event data must be a boxed bool, or the cast throws.
    /// </summary>
    public void OnFocusChanged(CEvent e) {
        bool focus = (bool)e.data;
        if(!focus) {
            Time.timeScale = 0;
        } else {
            Time.timeScale = 1;
        }
    }

    public void OnUserDataLoadFailed() {
        Debug.Log("Opps, user data load failed, something was wrong");
    }

    public void OnUserDataLoaded() {
        // The flag is set before the square profile image is requested.
        IsUserInfoLoaded = true;
        SA_Singleton<SPFacebook>.instance.userInfo.LoadProfileImage(FacebookProfileImageSize.square);
    }


    public void OnFriendDataLoadFailed() {
        Debug.Log("Opps, friends data load failed, something was wrong");
    }
    public void OnFriendsDataLoaded() {
        // Requests a square profile image for each friend in the loaded list, then sets the
        // friends flag.
        foreach (FacebookUserInfo friend in SA_Singleton<SPFacebook>.instance.friendsList) {
            friend.LoadProfileImage(FacebookProfileImageSize.square);
        }     
        IsFrindsInfoLoaded = true;
    }



    public void OnInit() {
        // When the user is already logged in at init, this takes the same path as a fresh login
        // and sets the authenticated flag.
        if(SA_Singleton<SPFacebook>.instance.IsLoggedIn) {
            OnAuth();
        }     
    }


    public void OnAuth() {
          IsAuntifivated = true;
    }


	public void OnPost() {

	}

    public void OnPostFailed() {
        Debug.Log("Opps, post failed, something was wrong");
    }

    public  IEnumerator PostScreenshot() {
        // Uses the same capture steps as PostFBScreenshot, but the image goes to
        // SPFacebook.PostImage instead of the share intent.
        yield return new WaitForEndOfFrame();
        int width = Screen.width;
        int height = Screen.height;
        Texture2D tex = new Texture2D(width, height, TextureFormat.RGB24, false);
        // Read screen contents into the texture
        tex.ReadPixels(new Rect(0, 0, width, height), 0, 0);
        tex.Apply(); 

        SA_Singleton<SPFacebook>.instance.PostImage("Beasty ScreehShot", tex);
        Destroy(tex);
    }

    /// <summary>
    /// The user-info, friends and auth flags are reset here.
    /// </summary>
    public void LogOut() {
        IsUserInfoLoaded = false;
        IsFrindsInfoLoaded = false;
        IsAuntifivated = false;
        // The flags are cleared before SPFacebook.Logout is called.
        SA_Singleton<SPFacebook>.instance.Logout();
    }
}
