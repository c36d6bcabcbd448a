// The race level scene of the example (every race level name builds it).
using UnityEngine;

public static partial class Scenes {
    static void Race() { }
}
