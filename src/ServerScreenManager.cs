using UnityEngine;

/// <summary>
/// Level carousel of the multiplayer server screen. The level shown is the level the server starts:
/// every move sets GlobalInformation.SelectedLevel and, on the server, tells the peers.
/// </summary>
public class ServerScreenManager : MonoBehaviour
{
    public static ServerScreenManager instance;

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
        // Shows the level already selected, if it is in the list, without changing the selection.
        GameLevels.Level[] levels = GameLevels.instance.levels;
        for (int i = 0; i < levels.Length; i++)
        {
            if (levels[i].name.m_value == GlobalInformation.SelectedLevel)
            {
                pointer = i;
                break;
            }
        }
        ShowImage();
    }

    /// <summary>
    /// Moves the pointer by step, wrapping around at both ends, shows that level's image and
    /// selects it.
    /// </summary>
    public void UpdateImages(int step)
    {
        GameLevels.Level[] levels = GameLevels.instance.levels;
        int count = levels.Length;
        if (count == 0)
            return;

        pointer = ((pointer + step) % count + count) % count;
        ShowImage();

        GlobalInformation.SelectedLevel = levels[pointer].name.m_value;
        if (Network.isServer)
        {
            NetworkManager.instance.NotifyLevel();
        }
    }

    void ShowImage()
    {
        if (image != null && pointer < levelImages.Length)
            image.m_image = levelImages[pointer];
    }
}
