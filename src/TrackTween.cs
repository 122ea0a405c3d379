/*
 * Homes the object towards another object's position plus an offset, which may move, at speed
 * units per second in world space. The gap is measured from an optional child, or from the object
 * itself, but the move is always applied to the object. It stops when the tracked object is gone,
 * or, when needStop is set, once the gap is 0.2 units or less.
 */
using UnityEngine;

public class TrackTween : SceneAction
{
    GameObject track;
    Vector3 trackPoint;
    Vector3 direction;
    float distance;



    GameObject point;

    bool needStop;

    public TrackTween(float speed, GameObject track, GameObject child, Vector3 trackPoint,bool needStop, GameObject go,ActionHandler handler):base(speed,go,handler)
    {
        this.track = track;
        this.trackPoint = trackPoint;
        this.needStop = needStop;



        if (child != null)
        {
            point = child;
        }
        else
        {
            point = go;
        }
    }

    public override void PlayAction()
    {
        // Unity's null check is also true for a destroyed GameObject, so tracking ends when the
        // target is destroyed.
        if (this.track == null)
        {
            stop = true;
        }
        else
        {
            // Direction is worked out again every frame, so the object follows a moving target.
            direction = (track.transform.position + trackPoint) - point.transform.position;
            distance = Mathf.Abs(Vector3.Distance(track.transform.position + trackPoint, point.transform.position));
            // Dividing by the distance gives a unit direction, so each frame the object moves
            // speed × deltaTime units whatever the gap.
            target.transform.Translate(speed * Time.deltaTime * direction / distance, Space.World);

            if (distance <= 0.2f && needStop)
            {
                stop = true;
            }
        }

    }
}
