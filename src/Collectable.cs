/*
 * A pickup that keeps its starting pose so Reset can restore it. Collect destroys it and, in
 * multiplayer, tells the other peers by RPC to run CollectMP, which destroys their copy.
 */
using UnityEngine;

public class Collectable : MonoBehaviour {
	
	public enum CollectableKind {COIN_1, COIN_5, COIN_25, ACHIEVEMENT};
	
	public CollectableKind collectableKind;
	public string achievementString;
	
	public float rotationSpeed;
	
	protected Transform collecter;
	protected bool collecting = false;
	protected float collectTime;
	protected Vector3 startPos;
	protected Quaternion startRot;
	private Transform child;

	private void Awake()
	{
		// Captured in Awake, before anything moves the object, so Reset returns it to where it was
		// placed.
		startPos = transform.position;
		startRot = transform.rotation;
		
		// Buscar el primer hijo (mesh)
		if(transform != null && transform.childCount > 0)
			child = transform.GetChild(0).transform;
	}
	
	[RPC]
	public void CollectMP() {
		collecting = true;
		collectTime = 0;
		
		Destroy(gameObject);
	}
	
	public void Collect(Transform t) {
		collecting = true;
		collectTime = 0;
		collecter = t;
		// The RPC targets only other peers, because the local copy is destroyed by the next line.
		if(!GlobalInformation.SinglePlayer)
            networkView.RPC("CollectMP", RPCMode.Others, null);
		
		Destroy(gameObject);
	}
	
	public void Reset() {
		collecting = false;
		collectTime = 0;
		collecter = null;
		transform.position = startPos; 
		transform.rotation = startRot;
		gameObject.SetActive(true);
	}
	
}
