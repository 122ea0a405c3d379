using System;
using UnityEngine;

/// <summary>
/// Base class for per-frame effects. Subclasses set stop when done. Some subclasses use speed as
/// seconds per leg.
/// </summary>
public abstract class SceneAction:ISceneAction
{
    protected GameObject target;
    public bool stop;

    protected ActionHandler handler;

    protected float speed;


    public abstract void PlayAction();
    public SceneAction(float speed,GameObject go,ActionHandler handler)
    {
        this.speed = speed;
        this.target = go;
        this.handler = handler;
    }

    public virtual void Reset()
    {

    }
    /// <summary>
    /// The target must carry an ActionTween. The handler runs at most once.
    /// </summary>
    public virtual void DestroyAction()
    {
        if (handler != null)
        {
            target.GetComponent<ActionTween>().Action = null;
            handler();
            handler = null;
        }
        else
        {
            target.GetComponent<ActionTween>().Action = null;
        }
    }

    public bool Stop
    {
        get { return stop; }
        set { stop = value; }
    }
    public float Speed
    {
        get { return speed; }
        set { speed = value; }
    }
}
