// Stand-in for the Unity engine (UnityEngine): AudioClip and AudioSource, keeping only their state.
namespace UnityEngine {

public class AudioClip : Object {
    public float length { get; set; }
}

public class AudioSource : Behaviour {
    public AudioClip clip { get; set; }
    public bool loop { get; set; }
    public bool isPlaying { get; private set; }
    public void Play() { isPlaying = true; }
    public void Stop() { isPlaying = false; }
}
}
