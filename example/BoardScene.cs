// The board mode scene of the example: Level_test.
using UnityEngine;

public static partial class Scenes {
    static void LevelTest() { }
}
