using UnityEngine;

/// <summary>
/// Plays a racer's sound effects on the AudioSource of its object, one clip per Sounds value.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class SoundController : MonoBehaviour
{
    /// <summary>
    /// One clip per Sounds value, indexed by (int)Sounds. A missing clip plays nothing.
    /// </summary>
    public AudioClip[] sounds = new AudioClip[0];

    private AudioSource source;

    void Awake()
    {
        source = GetComponent<AudioSource>();
    }

    /// <summary>
    /// Looping sounds (Moving, GrindingLoop) are asked for every frame without force. Without
    /// force, the clip already playing is not restarted and a one-shot sound still playing is not
    /// cut, but a looping sound gives way. With force the clip always starts over.
    /// </summary>
    public void PlaySound(Sounds s, bool loop, bool force)
    {
        int index = (int)s;
        if (source == null || sounds == null || index >= sounds.Length || sounds[index] == null)
            return;

        AudioClip clip = sounds[index];

        if (!force && source.isPlaying && (source.clip == clip || !source.loop))
            return;

        source.clip = clip;
        source.loop = loop;
        source.Play();
    }

    public void StopSound()
    {
        if (source != null)
            source.Stop();
    }
}
