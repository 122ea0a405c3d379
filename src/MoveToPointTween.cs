/*
 * Moves the object in world space straight towards a fixed point at speed units per second, and
 * stops once it is within 1 unit of that point.
 */
using UnityEngine;

public class MoveToPointTween : SceneAction
{
    Vector3 targetPoint;


    bool moving;
    bool complete;
    public MoveToPointTween(float speed, GameObject mover, Vector3 targetPoint, ActionHandler handler) : base(speed,mover,handler)
    {
        this.targetPoint = targetPoint;
        moving = true;
        complete = false;
    }
    public override void PlayAction()
    {
        // The distance check runs before the move. Within 1 unit the tween stops that same frame
        // without moving, and the object is not snapped onto the point, so it can end up to 1 unit
        // away.
        if (moving && Vector3.Distance(target.transform.position, targetPoint) <= 1)
        {
            moving = false;
            complete = true;
        }
        if (moving)
        {
            target.transform.Translate((targetPoint - target.transform.position).normalized * speed * Time.deltaTime, Space.World);
        }

        if (complete)
        {
            complete = false;
            stop = true;
        }
    }
}
