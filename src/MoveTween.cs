/*
 * Moves the object along a direction in its own local axes, since Translate defaults to
 * Space.Self, and measures distance in local position. With a range it ping-pongs: the first leg
 * covers range, later legs cover twice range so the object swings around its start, and it stops
 * after loopCount legs. With a range of 0 it moves without end.
 */
using UnityEngine;

public class MoveTween : SceneAction
{
    Vector3 direction;
    float range;
    Vector3 startPoint;

    int loopCount;

    bool quit;
    bool setStart;
    public MoveTween(float speed,Vector3 direction,float range,int loopCount,GameObject go, ActionHandler handler) : base(speed,go,handler)
    {
        this.direction = direction;
        // Range is given in hundredths of a unit, so a range of 100 means 1 unit.
        this.range = range / 100;
        this.loopCount = loopCount;
        this.quit = true;
        this.setStart = true;
    }

    public override void PlayAction()
    {
        if (setStart)
        {
            // The start is read on the first played frame rather than at construction, so moves
            // made before play begins are kept.
            this.startPoint = target.transform.localPosition;
            setStart = false;
        }
        target.transform.Translate(direction * speed * Time.deltaTime);


        if (range != 0 && Vector3.Distance(startPoint, target.transform.localPosition) >= range)
        {
            loopCount--;
            if (loopCount != 0)
            {
                startPoint = target.transform.localPosition;
                direction = direction * -1;
                if (quit)
                {
                    // Doubling happens only once. With a range of 100 and a loopCount of 3, the
                    // legs are 1, 2 and 2 units long.
                    range = range * 2;
                    quit = false;
                }
            }
            else
            {
                stop = true;
            }
        }
        // With no range the handler runs every frame rather than once, and the tween never sets
        // stop.
        if(handler!=null && range == 0)
        {
            handler();
        }
    }
}
