using UnityEngine;
using LuaInterface;

public class LuaComponent : MonoBehaviour
{
    public string luaName;

    //碰撞检测,添加碰撞体，返回碰撞体操作对象
    //如果碰撞检测的UI位置不对，是被隐藏了或者被其他UI界面覆盖住了。

    public void Init()
    {

    }
    public void OnTriggerExit2D(Collider2D collision)
    {
        LuaCollider coll = collision.GetComponent<LuaCollider>();
        if (null != coll && null != coll.onDiscover)
        {
            coll.onDiscover.BeginPCall();
            coll.onDiscover.Push(gameObject.name);
            coll.onDiscover.PCall();
            coll.onDiscover.EndPCall();
        }
    }

    public void OnTriggerEnter2D(Collider2D collision)
    {
        // The callback belongs to the other object's LuaCollider; this object's name is its only
        // argument.
        LuaCollider coll = collision.GetComponent<LuaCollider>();
        if (null != coll && null != coll.onDiscover)
        {
            // Arguments must be pushed between BeginPCall and PCall, and EndPCall closes the call.
            coll.onDiscover.BeginPCall();
            coll.onDiscover.Push(gameObject.name);
            coll.onDiscover.PCall();
            coll.onDiscover.EndPCall();
        }
    }

    public void AddClick(GameObject go, LuaFunction luafunc, params object[] args)
    {
        // Assigning replaces any callback and arguments the component already held.
        BaseBtnMonovar bbm = Util.RequireComponent<BaseBtnMonovar>(go);
        bbm.callback = luafunc;
        bbm.callbackargs = args;
    }

    public void RemoveClick(GameObject go)
    {
        BaseBtnMonovar bbm = Util.RequireComponent<BaseBtnMonovar>(go);
        bbm.callback = null;
        bbm.callbackargs = null;
    }

    public void ClearClick()
    {
        // Includes this object itself but skips inactive children, whose buttons keep their
        // callbacks.
        BaseBtnMonovar[] bbm = gameObject.GetComponentsInChildren<BaseBtnMonovar>();
        foreach(var oo in bbm)
        {
            oo.callback = null;
            oo.callbackargs = null;
        }
    }
}
