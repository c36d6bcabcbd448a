using UnityEngine;

/// <summary>
/// Tutorial pages: pointer is the page shown in image.
/// </summary>
public class TutorialController : MonoBehaviour
{
    public static TutorialController instance;

    public int pointer = 0;
    public Texture[] pages = new Texture[0];
    public GUIImage image;

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        UpdateTutorialPage(0);
    }

    /// <summary>
    /// Moves by step pages, wrapping around at both ends, and shows that page.
    /// </summary>
    public void UpdateTutorialPage(int step)
    {
        int count = pages.Length;
        if (count == 0)
            return;

        pointer = ((pointer + step) % count + count) % count;

        if (image != null)
            image.m_image = pages[pointer];
    }
}
