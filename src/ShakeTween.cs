/*
 * Jitters the object's local position at random around the point it held when the tween was built,
 * for a set number of seconds, and then puts it back there.
 */
using System;
using UnityEngine;



public class ShakeTween : SceneAction
{

    float time;
    Vector3 originalPos;
    public ShakeTween(float speed,float time, GameObject go,ActionHandler handler) : base(speed,go,handler)
    {
        this.time = time;
        // The rest position is captured at construction, so the object snaps back to where it was
        // then, even if it moved before play began.
        originalPos = target.transform.localPosition;
    }
    /// <summary>
    /// PlayAction overrides the base update that ActionTween calls each frame.
    /// </summary>
    public override void PlayAction()
    {
        // speed is the radius of the random offset.
        target.transform.localPosition = originalPos + UnityEngine.Random.insideUnitSphere * speed;
        time -= Time.deltaTime;
        if (time <= 0)
        {
            target.transform.localPosition = originalPos;
            stop = true;
        }
    }
}
