using UnityEngine;

/// <summary>
/// Level carousel: pointer is the index in GameLevels.instance.levels of the level shown, and its
/// image is shown in image.
/// </summary>
public class LevelSelectionManager : MonoBehaviour
{
    public static LevelSelectionManager instance;

    public int pointer = 0;
    /// <summary>
    /// One image per level, in the order of GameLevels.instance.levels.
    /// </summary>
    public Texture[] levelImages = new Texture[0];
    public GUIImage image;

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        UpdateImages(0);
    }

    /// <summary>
    /// Moves the pointer by step, wrapping around at both ends, and shows that level's image.
    /// </summary>
    public void UpdateImages(int step)
    {
        int count = GameLevels.instance.levels.Length;
        if (count == 0)
            return;

        pointer = ((pointer + step) % count + count) % count;

        if (image != null && pointer < levelImages.Length)
            image.m_image = levelImages[pointer];
    }
}
