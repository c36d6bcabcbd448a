/*
 * Menu callback that instantiates prefab with the prefab's own position and rotation, and puts the
 * copy under parent when one is set.
 */
using UnityEngine;

public class GUICallbackSpawn : GUICallbackBase, IDescriptable
{
    public GameObject prefab = null;
    public Transform parent = null;

    public string Description
    {
        get { return "Spawning " + prefab.name; }
    }

    public override void OnCallback(Component sender, string name)
    {
        SpawnItem();
    }

    void SpawnItem()
    {
        GameObject item = Instantiate(prefab) as GameObject;
        // Setting transform.parent keeps the copy's world position, so it stays where it was
        // created.
        if (parent != null)
            item.transform.parent = parent;
    }
}
