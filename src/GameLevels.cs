using UnityEngine;

/// <summary>
/// The race levels the menus offer, in carousel order.
/// </summary>
public class GameLevels : MonoBehaviour
{
    [System.Serializable]
    public class Level
    {
        /// <summary>
        /// m_value is the level's scene name, loaded when the level is started.
        /// </summary>
        public LocalizedString name;
    }

    public static GameLevels instance;

    public Level[] levels = new Level[0];

    void Awake()
    {
        instance = this;
    }
}
