// Stand-in for the Unity engine (UnityEngine): legacy Animation with clips, states and events.
// Declared here; playing is filled in with the race.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {

public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

public class AnimationEvent {
    public string functionName;
    public float time;
}

public class AnimationClip : Object {
    public float length { get; set; }
    public WrapMode wrapMode { get; set; }
    public void AddEvent(AnimationEvent evt) { }
}

public class AnimationState {
    public AnimationClip clip { get; internal set; }
    public string name { get; internal set; }
    public float length { get { return clip.length; } }
    public float speed { get; set; } = 1f;
    public float time { get; set; }
    public WrapMode wrapMode { get; set; }
}

public class Animation : Behaviour, IEnumerable {
    public bool isPlaying { get { return false; } }
    public AnimationState this[string name] { get { return null; } }
    public bool IsPlaying(string name) { return false; }
    public void AddClip(AnimationClip clip, string newName) { }
    public void CrossFade(string animation, float fadeLength) { }
    public void CrossFade(string animation) { }
    public bool Play(string animation) { return false; }
    public void Rewind() { }
    public IEnumerator GetEnumerator() { return new List<AnimationState>().GetEnumerator(); }
}
}
