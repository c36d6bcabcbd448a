/*
 * Menu callback that asks the network manager to disconnect when tag is "NetworkManager"; for any
 * other tag it destroys the first object found with that tag at once, and does nothing when none
 * is found.
 */
using UnityEngine;


public class GUICallbackDespawn : GUICallbackBase, IDescriptable
{

    public string tag = null;

    public string Description
    {
        get { return "Despawn object of tag " + tag; }
    }

    GameObject target = null;

    public override void OnCallback(Component sender, string name)
    {
        if (tag == "NetworkManager")
        {
            NetworkManager.instance.Disconnect();
        }
        else
        {
            target = GameObject.FindGameObjectWithTag(tag);

            DespawnItem();
        }
    }

    void DespawnItem()
    {
        if (target != null)
        {
            DestroyImmediate(target.gameObject);
        }
    }
}
