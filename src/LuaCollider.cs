/*
 * Creates trigger-only 2D circle or box colliders on a GameObject and gives each a set of Lua
 * callback slots. Each factory adds a LuaCollider plus one collider component, renames the
 * GameObject and moves it to the "Collider" layer; only onUpdate is run here, once per frame.
 */
using UnityEngine;
using LuaInterface;

public class LuaCollider : MonoBehaviour
{
    public LuaFunction onDiscover;
    public LuaFunction onStay;
    public LuaFunction onUpdate;

    public LuaFunction onRoadDiscover;

    public BoxCollider2D boxCollider;
    public CircleCollider2D circleCollider;


    public static LuaCollider GetCircleCollider(GameObject obj, float radius, string name)
    {
        LuaCollider luacoll = obj.AddComponent<LuaCollider>();
        luacoll.circleCollider = obj.AddComponent<CircleCollider2D>();
        luacoll.circleCollider.isTrigger = true;
        luacoll.circleCollider.radius = radius;
        // The name goes on the shared GameObject, so it renames the whole object, not only this
        // component.
        luacoll.gameObject.name = name;
        luacoll.gameObject.layer = LayerMask.NameToLayer("Collider");

        return luacoll;
    }

    public static LuaCollider GetRectangleCollider(GameObject obj, Rect rect,Vector2 offset, string name)
    {
        LuaCollider luacoll = obj.AddComponent<LuaCollider>();
        luacoll.boxCollider = obj.AddComponent<BoxCollider2D>();
        luacoll.boxCollider.isTrigger = true;
        luacoll.boxCollider.offset = offset;
        // Only the rect's width and height are used; its x and y are ignored, and placement comes
        // from offset alone.
        luacoll.boxCollider.size = new Vector2(rect.width, rect.height);
        luacoll.gameObject.name = name;
        luacoll.gameObject.layer = LayerMask.NameToLayer("Collider");
        return luacoll;
    }

    public static void DeleteLuaCollider(LuaCollider coll)
    {
        // Clearing the slots first means Update stops calling onUpdate for the rest of the frame;
        // Destroy only takes effect later.
        coll.onDiscover = null;
        coll.onStay = null;
        coll.onUpdate = null;
        coll.onRoadDiscover = null;
        // This destroys only the LuaCollider component; the collider component added by the
        // factory stays on the GameObject.
        GameObject.Destroy(coll);
    }

    void Update()
    {
        if (null != onUpdate)
            onUpdate.Call();
    }
}
