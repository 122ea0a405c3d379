/*
 * Unity component whose methods switch on the assigned GameObject, or enable that object's
 * BoxCollider2D.
 */
using UnityEngine;

public class ActiveObject : MonoBehaviour {

	public GameObject obj;
	public void SetObjActive()
	{
		if (obj) {
			obj.SetActive (true);
		}
	}

	public void SetBoxColloderActive()
	{
		BoxCollider2D comp = obj.GetComponent<BoxCollider2D>();  
		if (comp) {
			comp.enabled = true;
		}
	}
}
