using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Preview tool that plays the clips of the animation component, chains them through families and
/// lists one button per clip.
/// </summary>
public class AnimationTester : MonoBehaviour
{
    public List<string> animList;

    public GameObject attachObject;

    public GameObject attachedToObject;

    string lastPlayed = null;
    string nextPlayed= null;

    public float delay = 0.0f;

    public bool wantDelay = false;

    private float timer = 0.0f;
    private float maxTimer = 0.0f;

    public List<AnimationFamily> families;

    protected Vector2 scrollPosition;

    private float fY = 0;
    private float fW = 150;
    private float fSize;

    private Rect lastPlayedRect;
    private Rect scrollRect;
    private Rect scrollRect2;
    private Rect buttonRect;

    private int pointer;
    private AnimationFamily family;

    System.Exception error = new System.Exception("Next Animation Not Found");

    // Use this for initialization
    void Start ()
    {
        // Clips are appended after any entries set in the inspector. At least one is needed for
        // animList[0].
        foreach (AnimationState state in animation)
        {
            animList.Add(state.name);
            Debug.Log(state.name);
        }
    	
        lastPlayed = animList[0];
        nextPlayed = null;

        // 50 pixels per button, matching the height of buttonRect.
        fSize = animList.Count * 50;

        lastPlayedRect = new Rect(Screen.width / 2, 0, fW, 20);
        scrollRect = new Rect(0, 0, fW, Screen.height);
        // 16 pixels narrower than the view, leaving room for the vertical scrollbar.
        scrollRect2 = new Rect(0, 0, fW-16, fSize);
        buttonRect = new Rect(0, 0, fW-16, 50);
	}
	
	// Update is called once per frame
	void Update () 
    {
        attachObject.transform.position = attachedToObject.transform.position;
        attachObject.transform.rotation = attachedToObject.transform.rotation;

        timer += Time.deltaTime;

        // A new choice, even of the clip already playing, crossfades at once and restarts the clip
        // and its timer. Otherwise the follow-up is chosen once the current clip's length has passed.
        if (nextPlayed != null)
        {
            if (wantDelay)
            {
                animation.CrossFade(nextPlayed, delay);
            }
            else
            {
                animation.CrossFade(nextPlayed);
            }
            lastPlayed = nextPlayed;
            nextPlayed = null;
            timer = 0.0f;
            maxTimer = animation[lastPlayed].length;
            animation[lastPlayed].time = 0.0f;
        }
        else
        {
           // maxTimer is 0 until the first crossfade, so the very first frame already asks for the
           // follow-up of the first clip.
           if (timer >= maxTimer)
           {
               nextPlayed = getNext(lastPlayed);
           }
        }
	}

    void OnGUI()
    {
        fY = 0;
        scrollPosition = GUI.BeginScrollView(scrollRect, scrollPosition, scrollRect2);
        foreach (string s in animList)
        {
            buttonRect.y = fY;
            if (GUI.Button(buttonRect, s))
            {
                nextPlayed = s;
            }
            fY += 50;
        }

        GUI.EndScrollView();


        GUI.Label(lastPlayedRect, (lastPlayed == null ? "<null>" : lastPlayed));
    }

    string getNext(string curr)
    {
        family = families.Find(f => f.name == curr);
        pointer = 0;
        if (family != null && family.nextAnim.Length > 0)
        {
            if (family.random)
            {
                // Integer Random.Range excludes the upper bound, so any next clip can be picked.
                // Non-random families always take the first one.
                pointer = Random.Range(0, family.nextAnim.Length);
            }
            return family.nextAnim[pointer].name;
        }
        // Without a family with a next clip, warn and fall back to "Run", or replay the current
        // clip when there is no "Run".
        Debug.LogWarning(error);
        return animation["Run"] != null ? "Run" : curr;
    }
}
