/*
 * Rotates the object about z at speed degrees per second and reverses each time it has turned
 * range degrees from the current leg's start. The first leg covers range and later legs cover
 * twice range, so it swings evenly about its starting angle. It stops after loopCount legs, and
 * never stops when range is 0.
 */
using UnityEngine;

public class SwingTween : SceneAction
{
    float range;
    int direction;
    Vector3 startAngle;

    int loopCount;
    float progress;

    bool quit = true;
    bool setStart = true;

    public SwingTween(float speed,float range,int direction,int loopCount,GameObject go,ActionHandler handler) : base(speed,go,handler)
    {
        this.direction = direction;
        this.loopCount = loopCount;

        this.range = range;
    }


    public override void PlayAction()
    {
        if (setStart)
        {
            // The start angle is read on the first played frame, not at construction.
            this.startAngle = target.transform.localEulerAngles;
            setStart = false;
        }
        progress += Time.deltaTime;
        // A positive direction lowers the z angle, which is a clockwise turn in Unity's 2D view.
        target.transform.localEulerAngles -= new Vector3(0, 0, direction * speed * Time.deltaTime);

        // Both angles go through CheckAngle so a swing that crosses 0 is measured correctly. From
        // 10 to 350, 350 becomes -10, which gives a difference of 20 rather than 340.
        if (range != 0 && Mathf.Abs(CheckAngle(startAngle) - CheckAngle(target.transform.localEulerAngles)) >= range)
        {
            loopCount--;
            if (loopCount != 0)
            {
                // The next leg starts from wherever this frame's overshoot left the object.
                startAngle = target.transform.localEulerAngles;
                direction = direction * -1;
                if (quit)
                {
                    range = range * 2;
                    quit = false;
                }
            }
            else
            {
                stop = true;
            }
        }
    }

    float CheckAngle(Vector3 check)
    {
        float result = check.z;
        // Unity reports z in the range 0 to 360, and this maps angles above 180 into -180 to 180.
        if (result > 180)
        {
            result -= 360;
        }
        return result;
    }

}
