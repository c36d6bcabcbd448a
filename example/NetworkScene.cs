// The multiplayer lobby scene of the example: NetworkTest.
using UnityEngine;

public static partial class Scenes {
    static void NetworkTest() { }
}
