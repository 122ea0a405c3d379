/*
 * Raises onEnter or onExit with the owning GameObject when Unity reports that the object's
 * renderer became visible or invisible to a camera. Get reuses the component already on the
 * object, or adds one.
 */
using UnityEngine;

public class CameraEventListener : MonoBehaviour {

	public delegate void VoidDelegate(GameObject go);
	
	public event VoidDelegate onEnter;
	public event VoidDelegate onExit;
	
	void OnBecameVisible()
	{
		if(this.onEnter != null)
			this.onEnter(gameObject);
		
	}
	
	void OnBecameInvisible()
	{
		if(this.onExit != null)
			this.onExit(gameObject);
	}
	
	static public CameraEventListener Get(GameObject gameObject)
	{
		CameraEventListener listener = gameObject.GetComponent<CameraEventListener>();
		if(listener == null)
			listener = gameObject.AddComponent<CameraEventListener>();
		return listener;
	}

}
