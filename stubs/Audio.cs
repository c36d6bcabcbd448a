// Stand-in for the Unity engine (UnityEngine): AudioClip and AudioSource, keeping only their state.
// Nothing is heard: a source plays its clip for the clip's length (or on and on when looping).
namespace UnityEngine {

public class AudioClip : Object {
    public float length { get; set; }
}

public class AudioSource : Behaviour {
    public AudioClip clip { get; set; }
    public bool loop { get; set; }
    public bool isPlaying { get; private set; }
    public float time { get; set; }
    /// <summary>As in Unity, a disabled source or one without a clip does not play.</summary>
    public void Play() {
        if (!enabled || !gameObject.activeInHierarchy || clip == null) return;
        isPlaying = true;
        time = 0f;
    }
    public void Stop() { isPlaying = false; time = 0f; }

    internal override void EngineUpdate() {
        if (!isPlaying || !enabled) return;
        time += Time.deltaTime;
        if (time >= clip.length) {
            if (loop && clip.length > 0f) time %= clip.length;
            else Stop();
        }
    }
}
}
