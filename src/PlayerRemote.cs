using UnityEngine;

/// <summary>
/// Added to every racer in multiplayer. PlayerMove runs only on the owner's copy, so the owner
/// sends its racer's position and rotation to the other peers every frame. Their copies, which
/// have PlayerMove disabled, take them over.
/// </summary>
public class PlayerRemote : MonoBehaviour
{
    public GameObject localPlayer;

    void Update()
    {
        if (localPlayer == null || networkView == null || !networkView.isMine)
            return;

        if (Network.isServer || Network.isClient)
        {
            networkView.RPC("SyncTransformMP", RPCMode.Others,
                            localPlayer.transform.position, localPlayer.transform.rotation);
        }
    }

    [RPC]
    public void SyncTransformMP(Vector3 position, Quaternion rotation)
    {
        if (localPlayer == null)
            return;

        localPlayer.transform.position = position;
        localPlayer.transform.rotation = rotation;
    }
}
