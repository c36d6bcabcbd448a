/*
 * Generic event objects hold an ordered list of callbacks taking one, two or three arguments, and
 * Call invokes them in the order they were added. The + and - operators change the instance they
 * are given and return it, so `evt += handler` on a null field creates the event on first use. The
 * bool conversion lets callers write `if (evt) evt.Call(...)` to skip events that are null or have
 * no callbacks. The three classes differ only in how many arguments they take.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Event<T1> {

    public delegate void Callback(T1 param);
    /// <summary>
    /// Adding the same callback twice stores it twice, so Call invokes it twice; each Remove takes
    /// out only one occurrence.
    /// </summary>
    private List<Callback> m_targets = new List<Callback>();

    public void Call(T1 param) {
        foreach (Callback target in m_targets)
            target(param);
    }

    public static Event<T1> operator +(Event<T1> evt, Callback target) {
        if (evt == null)
            evt = new Event<T1>();

        evt.m_targets.Add(target);
        return evt;
    }

    public static Event<T1> operator -(Event<T1> evt, Callback target) {
        // A null left side yields a new empty event rather than null, so after `evt -= handler`
        // the field is non-null but still tests false.
        if (evt == null)
            return new Event<T1>();

        evt.m_targets.Remove(target);
        return evt;
    }

    public static implicit operator Boolean(Event<T1> evt) {
        return evt != null && evt.m_targets.Count > 0;
    }
}


public class Event<T1, T2> {

    public delegate void Callback(T1 param1, T2 param2);
    private List<Callback> m_targets = new List<Callback>();

    public void Call(T1 param1, T2 param2) {
        foreach (Callback target in m_targets)
            target(param1, param2);
    }

    public static Event<T1, T2> operator +(Event<T1, T2> evt, Callback target) {
        if (evt == null)
            evt = new Event<T1, T2>();

        evt.m_targets.Add(target);
        return evt;
    }

    public static Event<T1, T2> operator -(Event<T1, T2> evt, Callback target) {
        if (evt == null)
            return new Event<T1, T2>();

        evt.m_targets.Remove(target);
        return evt;
    }

    public static implicit operator Boolean(Event<T1, T2> evt) {
        return evt != null && evt.m_targets.Count > 0;
    }
}



public class Event<T1, T2, T3> {

    public delegate void Callback(T1 param1, T2 param2, T3 param3);
    private List<Callback> m_targets = new List<Callback>();

    public void Call(T1 param1, T2 param2, T3 param3) {
        foreach (Callback target in m_targets)
            target(param1, param2, param3);
    }

    public static Event<T1, T2, T3> operator +(Event<T1, T2, T3> evt, Callback target) {
        if (evt == null)
            evt = new Event<T1, T2, T3>();

        evt.m_targets.Add(target);
        return evt;
    }

    public static Event<T1, T2, T3> operator -(Event<T1, T2, T3> evt, Callback target) {
        if (evt == null)
            return new Event<T1, T2, T3>();

        evt.m_targets.Remove(target);
        return evt;
    }

    public static implicit operator Boolean(Event<T1, T2, T3> evt) {
        return evt != null && evt.m_targets.Count > 0;
    }
}
