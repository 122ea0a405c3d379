using UnityEngine;

public class ScaleTween:SceneAction
{
    Vector3 endScale;
    Vector3 baseScale;

    int loopCount;

    float progress;

    Vector3 recordEnd;
    int recordLoop;

    public ScaleTween(float speed,Vector3 endScale, int loopCount,GameObject go, ActionHandler handler) : base(speed,go,handler)
    {
        this.endScale = endScale;
        this.recordEnd = endScale;
        this.loopCount = loopCount;
        this.recordLoop = loopCount;
        this.baseScale = go.transform.localScale;
    }


    public override void PlayAction()
    {
        progress += Time.deltaTime / speed;

        Vector3 temp = Vector3.Lerp(baseScale, endScale, progress);

        target.transform.localScale = temp;

        // speed is the seconds per leg. Later loops swap ends and keep the overshoot, so the timing
        // does not drift. A loopCount of 0 or less never stops.
        if (progress >= 1f)
        {
            loopCount--;
            if (loopCount != 0)
            {
                progress--;
                this.endScale = baseScale;
                this.baseScale = temp;
            }
            else
            {
                stop = true;
            }
        }

    }


    /// <summary>
    /// Restores the original end scale and loop count, then restarts from the current scale.
    /// </summary>
    public override void Reset()
    {
        this.endScale = recordEnd;
        this.loopCount = recordLoop;
        progress = 0;
        this.baseScale = target.transform.localScale;
    }
}
