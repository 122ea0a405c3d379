/*
 * Static factory methods that each construct one tween for a GameObject and return it as an
 * ISceneAction, optionally with a completion handler, ready to pass to ActionManager. Only
 * MoveAction has two overloads: one takes a direction vector, the other takes an angle in degrees
 * that Vector turns into a direction. The factory adds no logic of its own, so argument meaning
 * and units are set by each tween's constructor and PlayAction.
 */
using UnityEngine;
using UnityEngine.UI;


public class ActionFactory
{
    public static ISceneAction MoveAction(float speed, float angle, float range, int loopCount, GameObject go, ActionHandler handler)
    {
        // The angle is turned into a direction here, while MoveTween divides range by 100 itself,
        // so a range of 50 means half a unit in both overloads.
        return new MoveTween( speed, Vector(angle), range, loopCount, go, handler);
    }
    public static ISceneAction MoveAction(float speed, Vector3 direction, float range, int loopCount, GameObject go, ActionHandler handler)
    {
        return new MoveTween(speed, direction, range, loopCount, go, handler);
    }
    public static ISceneAction TrackAction(float speed, GameObject target,GameObject child, Vector3 targetPoint,bool needStop, GameObject go, ActionHandler handler)
    {
        return new TrackTween( speed, target, child, targetPoint, needStop, go, handler);
    }

    /// <summary>
    /// 颜色渐变
    /// </summary>
    /// <param name="speed">移动快慢</param>
    /// <param name="color">改变的颜色</param>
    /// <param name="loop">次数</param>
    /// <param name="go">当前物体</param>
    /// <param name="handler">事件</param>
    /// <returns></returns>
    public static ISceneAction ColorAction(float speed, Color color, int loop, GameObject go, ActionHandler handler)
    {
        return new ColorTween(speed, color, loop, go, handler);
    }

    public static ISceneAction SineAction(float speed, GameObject go, float palstance, float amplitude, int direction, ActionHandler handler)
    {
        return new SineTween(speed,palstance,amplitude,direction,go,handler);
    }

    public static ISceneAction SwingAction(float speed,float range,int direction,int loopCount,GameObject go,ActionHandler handler)
    {
        return new SwingTween(speed, range, direction, loopCount, go,handler);
    }

    public static ISceneAction ScaleAction(float speed, Vector3 endScale,int loopCount,GameObject go,ActionHandler handler)
    {
        return new ScaleTween(speed,endScale,loopCount,go,handler);
    }

    public static ISceneAction HurtAction(float speed,int loopCount,GameObject go,ActionHandler handler)
    {
        return new HurtTween(speed,loopCount,go,handler);
    }


    /// <summary>
    /// 震动效果
    /// </summary>
    /// <param name="speed">震动幅度</param>
    /// <param name="time">震动秒数</param>
    public static ISceneAction ShakeAction(float speed,float time, GameObject go, ActionHandler handler)
    {
        return new ShakeTween(speed,time, go, handler);
    }

    public static ISceneAction MoveToPoint(float speed, GameObject mover, Vector3 targetPoint, ActionHandler handler)
    {
        return new MoveToPointTween(speed, mover, targetPoint, handler);
    }


    /// <summary>
    /// Degrees to direction. Exactly 0, 90, 180 and -90 give unit axes. Other angles give x of ±1
    /// and y from the tangent: 45 gives (1, 1, 0), 135 gives (-1, 1, 0), -45 gives (1, -1, 0),
    /// -135 gives (-1, -1, 0).
    /// These vectors are not normalised, so MoveTween covers about 1.41 × speed per second at 45.
    /// </summary>
    public static Vector3 Vector(float angle)
    {
        // These are exact float comparisons, so 90.0001 skips the axis shortcut and goes through
        // the tangent branch below.
        if (angle == 0)
        {
            return Vector3.right;
        }
        else if (angle == 90)
        {
            return Vector3.up;
        }
        else if (angle == 180)
        {
            return Vector3.left;
        }
        else if (angle == -90)
        {
            return Vector3.down;
        }
        else
        {
            int bodyX;
            // Any angle at or beyond ±90 that is not an exact axis, including values past ±180,
            // gives x = -1; for example 200 gives bodyX -1.
            if (angle > -90 && angle < 90)
            {
                bodyX = 1;
            }
            else
            {
                bodyX = -1;
            }

            int bodyY;
            // Zero was handled above, so any angle above zero points up and any angle below it
            // points down.
            if (angle > 0)
            {
                bodyY = 1;
            }
            else
            {
                bodyY = -1;
            }

            // Obtuse angles are folded onto their acute mirror so the tangent gives only the
            // magnitude: 135 becomes 45, and -135 becomes 180 - 135 = 45, with the sign restored
            // from bodyY. Near ±90 the tangent grows very large; 89 gives a y of about 57.3.
            if (angle > 90 || angle < -90)
            {
                angle = 180 - Mathf.Abs(angle);
            }

            return new Vector3(bodyX, bodyY * Mathf.Tan(Mathf.Deg2Rad * Mathf.Abs(angle)), 0);
        }
    }

}
