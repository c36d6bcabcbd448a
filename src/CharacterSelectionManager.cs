using UnityEngine;

/// <summary>
/// Character carousel: pointer is the character index (an index in SkateGameManager.players),
/// and that character's image is shown in image.
/// </summary>
public class CharacterSelectionManager : MonoBehaviour
{
    public static CharacterSelectionManager instance;

    public int pointer = 0;
    /// <summary>
    /// One image per character, in the order of SkateGameManager.players.
    /// </summary>
    public Texture[] characterImages = new Texture[0];
    public GUIImage image;

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        // Starts at the character chosen before, if any.
        if (GlobalInformation.SelectedCharacter >= 0)
            pointer = GlobalInformation.SelectedCharacter;
        UpdateImages(0);
    }

    /// <summary>
    /// Moves the pointer by step, wrapping around at both ends, and shows that character's image.
    /// </summary>
    public void UpdateImages(int step)
    {
        int count = characterImages.Length;
        if (count == 0)
            return;

        pointer = ((pointer + step) % count + count) % count;

        if (image != null)
            image.m_image = characterImages[pointer];
    }
}
