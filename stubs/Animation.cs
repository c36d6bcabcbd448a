// Stand-in for the Unity engine (UnityEngine): legacy Animation with clips, states and events. A clip
// is a name, a length and its events; nothing is posed. Playing states advance by their speed each
// frame, end, wrap or hold by their wrap mode, and send the clip's events to the object as the time
// passes them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {

public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

public class AnimationEvent {
    public string functionName;
    public float time;
}

public class AnimationClip : Object {
    internal readonly List<AnimationEvent> m_events = new List<AnimationEvent>();
    public float length { get; set; }
    public WrapMode wrapMode { get; set; }
    public void AddEvent(AnimationEvent evt) { m_events.Add(evt); }
}

[Serializable] // copied with its Animation by Instantiate
public class AnimationState {
    public AnimationClip clip { get; internal set; }
    public string name { get; internal set; }
    public float length { get { return clip.length; } }
    public float speed { get; set; } = 1f;
    public float time { get; set; }
    public bool enabled { get; set; }
    /// <summary>Default means the clip's wrap mode (set at any time), then the Animation's.</summary>
    public WrapMode wrapMode { get; set; }
    internal WrapMode Wrap(Animation owner) {
        return wrapMode != WrapMode.Default ? wrapMode : clip.wrapMode != WrapMode.Default ? clip.wrapMode : owner.wrapMode;
    }
}

public class Animation : Behaviour, IEnumerable {
    List<AnimationState> m_states = new List<AnimationState>();
    public WrapMode wrapMode { get; set; }

    public bool isPlaying { get { return m_states.Any(s => s.enabled); } }
    public AnimationState this[string name] { get { return m_states.FirstOrDefault(s => s.name == name); } }
    public bool IsPlaying(string name) { AnimationState s = this[name]; return s != null && s.enabled; }
    public void AddClip(AnimationClip clip, string newName) {
        m_states.RemoveAll(s => s.name == newName);
        m_states.Add(new AnimationState { clip = clip, name = newName });
    }
    /// <summary>The fade is not blended: the named state plays at once and the others stop.</summary>
    public void CrossFade(string animation, float fadeLength) { Play(animation); }
    public void CrossFade(string animation) { Play(animation); }
    /// <summary>Stops the others; a state already playing goes on from where it is.</summary>
    public bool Play(string animation) {
        AnimationState state = this[animation];
        if (state == null) { Debug.Log("The animation state " + animation + " could not be played because it couldn't be found!"); return false; }
        foreach (AnimationState s in m_states) if (s != state) { s.enabled = false; s.time = 0f; }
        state.enabled = true;
        return true;
    }
    public void Rewind() { foreach (AnimationState s in m_states) s.time = 0f; }
    public IEnumerator GetEnumerator() { return m_states.ToList().GetEnumerator(); }

    internal override void EngineUpdate() {
        if (!enabled) return;
        foreach (AnimationState s in m_states.Where(s => s.enabled).ToList()) {
            float from = s.time, to = s.time + s.speed * Time.deltaTime, length = s.clip.length;
            WrapMode wrap = s.Wrap(this);
            bool repeats = wrap == WrapMode.Loop || wrap == WrapMode.PingPong;
            if (!repeats && to > length) to = length;
            s.time = to;
            if (to > from) SendEvents(s, from, to, repeats);
            if (!repeats && wrap != WrapMode.ClampForever && s.enabled && s.time >= length) { s.enabled = false; s.time = 0f; }
        }
    }

    // Events whose time lies in (from, to], and those at 0 as the state starts; a repeating clip
    // passes its events once a cycle.
    void SendEvents(AnimationState s, float from, float to, bool repeats) {
        float length = s.clip.length;
        foreach (AnimationEvent e in s.clip.m_events.ToList()) {
            if (!repeats || length <= 0f) {
                if ((e.time > from || (from == 0f && e.time == 0f)) && e.time <= to) gameObject.SendMessage(e.functionName, SendMessageOptions.DontRequireReceiver);
                continue;
            }
            for (float t = Mathf.Floor(from / length) * length + e.time; t <= to; t += length)
                if (t > from || (from == 0f && t == 0f)) gameObject.SendMessage(e.functionName, SendMessageOptions.DontRequireReceiver);
        }
    }
}
}
