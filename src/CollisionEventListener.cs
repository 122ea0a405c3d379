/*
 * Relays Unity's six 2D physics callbacks to matching C# events, passing the owning GameObject and
 * the other party. Other code can then subscribe without writing its own MonoBehaviour. The
 * collision events carry a Collision2D with contact data, and the trigger events carry only the
 * other Collider2D. Get reuses the existing component or adds one.
 */
using UnityEngine;

public class CollisionEventListener : MonoBehaviour {

	public delegate void Collision2DDelegate(GameObject go, Collision2D other);
	public delegate void Trigger2DDelegate(GameObject go, Collider2D other);
	
	public event Collision2DDelegate onEnterCollision;
	public event Collision2DDelegate onStayCollision;
	public event Collision2DDelegate onExitCollision;
	
	public event Trigger2DDelegate onEnterTrigger;
	public event Trigger2DDelegate onStayTrigger;
	public event Trigger2DDelegate onExitTrigger;
	
	void OnCollisionEnter2D(Collision2D collision){
		if(this.onEnterCollision != null)
			this.onEnterCollision(gameObject, collision);
	}
	
	/// <summary>
	/// Unity repeats the Stay callbacks on each physics step while the contact lasts, so handlers
	/// here should stay cheap.
	/// </summary>
	void OnCollisionStay2D(Collision2D collision){
		if(this.onStayCollision != null)
			this.onStayCollision(gameObject, collision);
	}
	
	void OnCollisionExit2D(Collision2D collision){
		if(this.onExitCollision != null)
			this.onExitCollision(gameObject, collision);
	}
	
	/// <summary>
	/// The trigger callbacks fire instead of the collision callbacks when at least one of the two
	/// colliders is marked as a trigger.
	/// </summary>
	void OnTriggerEnter2D(Collider2D collision){
		if(this.onEnterTrigger != null)
			this.onEnterTrigger(gameObject, collision);
	}
	
	void OnTriggerStay2D(Collider2D collision){
		if(this.onStayTrigger != null)
			this.onStayTrigger(gameObject, collision);
	}
	
	void OnTriggerExit2D(Collider2D collision){
		if(this.onExitTrigger != null)
			this.onExitTrigger(gameObject, collision);
	}
	
	static public CollisionEventListener Get(GameObject gameObject)
	{
		CollisionEventListener listener = gameObject.GetComponent<CollisionEventListener>();
		if(listener == null)
			listener = gameObject.AddComponent<CollisionEventListener>();
		return listener;
	}
	
}
