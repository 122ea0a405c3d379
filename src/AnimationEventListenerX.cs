/*
 * Does the same work as AnimationEventListener, but raises C# events instead of calling Lua
 * functions. Get adds the listener and, on the chosen clip, places OnStart at time zero and
 * OnComplete at the clip's end. When Unity fires those events, the handlers receive the GameObject
 * and the clip playing first on layer 0. Awake caches the Animator for those lookups.
 */
using UnityEngine;
using LuaInterface;

public class AnimationEventListenerX : MonoBehaviour {

	public delegate void ClipDelegate(GameObject go, AnimationClip clip);

	public event ClipDelegate onStart;
	public event ClipDelegate onComplete;

	Animator animator;
	void Awake() {
		this.animator = gameObject.GetComponent<Animator>();
	}

	/// <summary>
	/// The reported clip comes from GetCurrentAnimatorClipInfo(0)[0] when the event fires, which is
	/// the first clip active on the base layer at that moment.
	/// </summary>
	void OnStart() {
		if(this.onStart != null)
			this.onStart(gameObject, animator.GetCurrentAnimatorClipInfo(0)[0].clip);
	}

	void OnComplete()
	{
		if(this.onComplete != null)
			this.onComplete(gameObject, animator.GetCurrentAnimatorClipInfo(0)[0].clip);
	}

	public static AnimationEventListenerX Get(GameObject gameObject, string clipName = null)
	{
		AnimationEventListenerX listener = gameObject.GetComponent<AnimationEventListenerX>();
		if(listener == null)
		{
			listener = gameObject.AddComponent<AnimationEventListenerX>();
		}
		
		Animator animator = gameObject.GetComponent<Animator>();
		if (animator != null) 
		{
			AnimationClip clip = null;
			if(clipName != null)
			{
				foreach(AnimationClip ani in animator.runtimeAnimatorController.animationClips)
				{
					if(ani.name.Equals(clipName))
					{
						clip = ani;
						break;
					}
				}
			}
			
			// A null clipName, or a name not found, falls back to the first clip in the
			// controller.
			if(clip == null)
			{
				clip = animator.runtimeAnimatorController.animationClips[0];
			}
			
			// A clip with any existing event is left unchanged, so repeated Get calls on the same
			// clip don't stack events.
			if (clip != null && clip.events.Length == 0) {
				AnimationEvent evt = new AnimationEvent();
				evt.functionName = "OnStart";
				evt.time = 0;
				clip.AddEvent(evt);
				
				evt = new AnimationEvent();
				evt.functionName = "OnComplete";
				evt.time = clip.length;
				clip.AddEvent(evt);
			}
		}
		
		return listener;
	}

}
