/*
 * Base for menu callbacks, each with a serializable name wrapper and an OnCallback that does
 * nothing unless overridden.
 */
using System;
using UnityEngine;


[Serializable]
public class guiComponentName_t
{
    public string m_value;
}

public class GUICallbackBase : MonoBehaviour
{
    public guiComponentName_t m_name;

    public virtual void OnCallback(Component sender, string e)
    {
    }
}
