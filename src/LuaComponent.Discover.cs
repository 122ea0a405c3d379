using UnityEngine;
using LuaInterface;

public partial class LuaComponent : MonoBehaviour
{
    //碰撞检测,添加碰撞体，返回碰撞体操作对象
    //如果碰撞检测的UI位置不对，是被隐藏了或者被其他UI界面覆盖住了。

    void DiscoverExit2D(Collider2D collision)
    {
        // A hit only fires when the other collider's GameObject carries a LuaCollider with
        // onDiscover set.
        LuaCollider coll = collision.GetComponent<LuaCollider>();
        if (null != coll && null != coll.onDiscover)
        {
            // BeginPCall, Push, PCall and EndPCall must run in this order to make a protected call
            // with this GameObject's name as its single argument.
            coll.onDiscover.BeginPCall();
            coll.onDiscover.Push(gameObject.name);
            coll.onDiscover.PCall();
            coll.onDiscover.EndPCall();
        }
    }

    /// <summary>
    /// Exit and enter push the same argument, so the callback cannot tell the two events apart.
    /// </summary>
    void DiscoverEnter2D(Collider2D collision)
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
}
