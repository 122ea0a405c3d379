/*
 * Forwards animation start and end events on one object to Lua callbacks. Get finds or adds the
 * listener, picks a clip from the object's Animator, and inserts two AnimationEvents into that
 * clip. The event at time zero names OnStart and the event at the clip's length names OnComplete.
 * Unity calls those private methods by name, and they invoke onStart and onComplete when those are
 * set.
 */
using UnityEngine;
using LuaInterface;

public class AnimationEventListener : MonoBehaviour {

	public delegate void ClipDelegate(GameObject go, AnimationClip clip);

	public LuaFunction onStart;
	public LuaFunction onComplete;

	Animator animator;
	void Awake() {
		this.animator = gameObject.GetComponent<Animator>();
	}

	void OnStart() {
		if(this.onStart != null)
			this.onStart.Call();
	}

	void OnComplete()
	{
		if(this.onComplete != null)
			this.onComplete.Call();
	}

	public static AnimationEventListener Get(GameObject gameObject, string clipName = null)
	{
		AnimationEventListener listener = gameObject.GetComponent<AnimationEventListener>();
		if(listener == null)
		{
			listener = gameObject.AddComponent<AnimationEventListener>();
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

			// A null clipName, or a name that matches no clip, falls back to the controller's
			// first clip.
			if(clip == null)
			{
				clip = animator.runtimeAnimatorController.animationClips[0];
			}

			// Events are added only while the clip has none, so repeated Get calls add no
			// duplicates; a clip that already has any event gets neither.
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
