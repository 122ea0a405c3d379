/*
 * Drives Utils.Timer, ActionManager tweens, the animation, camera and collision listeners and
 * LuaCollider frame by frame, and checks them against frame-stamped logs. The timer tests pair
 * each engine frame with one explicit Timer pass through Ticks. The Lua tests let GameApp or
 * TestHost.Frames drive updates instead. Note and Mark append name@frameCount to the shared log,
 * and RunUntilDone counts frames until a tween's ActionTween component is gone. Frame numbers run
 * on within a test, so a stamp such as first@6 depends on how many frames earlier sections used.
 */
using System;
using System.Collections.Generic;
using LuaInterface;
using UnityEngine;
using Utils;
using Xunit;

/// <summary>
/// Timers, scene actions, event listeners and colliders.
/// Frames are 0.25 s, so every time sum is exact.
/// </summary>
public class TimerActionTests
{
    const float Step = 0.25f;
    /// <summary>
    /// Shared through Note and Mark; each test that reads it clears it first.
    /// </summary>
    static List<string> log = new List<string>();

    /// <summary>
    /// Each iteration advances one frame of Step, then runs exactly one timer pass: the update pass
    /// by default or the fixed pass when fix is true, never both.
    /// </summary>
    static void Ticks(int n, bool fix = false)
    {
        for (int i = 0; i < n; i++)
        {
            Engine.Frame(Step);
            if (fix) Timer.Instance.DoFixUpdate(); else Timer.Instance.DoUpdate();
        }
    }

    /// <summary>
    /// The frameCount stamp lets an expected log state the frame each callback ran in.
    /// </summary>
    static Action Note(string name)
    {
        return () => log.Add(name + "@" + Time.frameCount);
    }

    [Fact]
    public void LuaTimerRunsInGameAppFramesUntilCancelled()
    {
        TestHost.Reset();
        TestHost.Scene();
        new GameObject("GameApp").AddComponent<GameApp>();
        TestHost.Frames(1);
        LuaScriptMgr lua = LuaMgr.Instance.GetLua();
        // The arguments are interval 0.5, no count limit and first delay 0.25, and the trailing
        // 'tick' reaches the callback as tag.
        lua.DoString("hits = {} tid = LuaReg.addTimer(0.5, 0, 0.25, function(tag) hits[#hits + 1] = tag end, 'tick')");
        // Four 0.25 frames make 1.0 s, so hits land at 0.25 and 0.75, giving two. No DoUpdate is
        // called, so GameApp's frames drive the timer here.
        TestHost.Frames(4, Step);
        // Lua numbers come back as double, hence the cast and the 2.0 expectations.
        Assert.True((double)lua.lua["tid"] > 0);
        Assert.Equal(2.0, lua.DoString("return #hits")[0]);
        Assert.Equal("tick", lua.DoString("return hits[1]")[0]);
        lua.DoString("LuaReg.cancelTimer(tid)");
        // These four frames would have reached further due times at 1.25 and 1.75, yet the count
        // stays at two after the cancel.
        TestHost.Frames(4, Step);
        Assert.Equal(2.0, lua.DoString("return #hits")[0]);
    }

    [Fact]
    public void TimersKeepStartIntervalAndCountAndCallbacksMayAddOrCancel()
    {
        TestHost.Reset();
        log.Clear();
        // The log shows AddTimer's order: interval, count (0 means unlimited), first delay. Here
        // forever first runs at 0.5 s, frame 2, then every frame.
        int forever = Timer.Instance.AddTimer(Step, 0, 0.5f, Note("forever"));
        int once = Timer.Instance.AddTimer(Step, 1, 0.5f, Note("once"));
        // AddDeltaTimer takes the same order: every 0.5 from 0.25 for three runs, so frames 1, 3
        // and 5.
        int three = Timer.Instance.AddDeltaTimer(0.5f, 3, Step, Note("three"));
        // Ids start above 0 and grow with each add.
        Assert.True(forever > 0 && once > forever && three > once);
        int victim = 0;
        // At frame 3 this cancels a timer due in the same pass and adds a one-shot for the next.
        Timer.Instance.AddTimer(0, 1, 0.75f, () =>
        {
            Timer.Instance.CancelTimer(victim);
            Timer.Instance.AddTimer(0, 1, 0, Note("added"));
        });
        // The canceller's lambda captures the variable, so it sees this id, assigned after the
        // canceller was created, when it runs.
        victim = Timer.Instance.AddTimer(0, 0, 0.75f, Note("victim"));
        // The canceller and victim are both due at 0.75, frame 3. Victim never logs, so the cancel
        // holds within the same pass. "added", with delay 0, first runs in frame 4's pass, after
        // forever.
        Ticks(8);
        Assert.Equal(new[] { "three@1", "forever@2", "once@2", "forever@3", "three@3", "forever@4", "added@4",
            "forever@5", "three@5", "forever@6", "forever@7", "forever@8" }, log);
    }

    [Fact]
    public void PausedTimerDoesNotAdvanceAndCancelAllEndsEvery()
    {
        TestHost.Reset();
        log.Clear();
        int a = Timer.Instance.AddTimer(0.5f, 0, Step, Note("a"));
        Timer.Instance.AddDeltaTimer(0.5f, 0, Step, Note("b"));
        Ticks(1);
        // Pausing after frame 1, where a has just run, leaves its whole 0.5 interval pending.
        LuaReg.pauseTimer(a);
        Ticks(2);
        LuaReg.recoverTimer(a);
        Ticks(1);
        // a still had its full interval left when paused: it is due one frame later, not at once.
        Assert.Equal(new[] { "a@1", "b@1", "b@3" }, log);
        Ticks(1);
        Assert.Equal("a@5", log[3]);
        // pauseAll lands after a@5 and b@5. Frames 6 to 9 log nothing; after recovery each timer
        // needs a full 0.5 again, two frames, so both log at 11.
        LuaReg.pauseAllTimer();
        Ticks(4);
        LuaReg.recoverAllTimer();
        Ticks(2);
        Assert.Equal(new[] { "a@1", "b@1", "b@3", "a@5", "b@5", "a@11", "b@11" }, log);
        LuaReg.cancelAllTimer();
        // After cancelAll, four more frames leave the log at seven entries.
        Ticks(4);
        Assert.Equal(7, log.Count);
    }

    [Fact]
    public void FixTimerTicksOnlyInFixedUpdate()
    {
        TestHost.Reset();
        log.Clear();
        int f = Timer.Instance.AddTimer(Step, 0, Step, Note("fix"));
        Timer.Instance.AddTimer(Step, 0, Step, Note("plain"));
        // Once f is a fix timer, the two update passes log only plain. The fixed pass in frame 3
        // logs only fix, and plain misses frame 3 because no update pass runs then.
        LuaReg.setFixTimer(f);
        Ticks(2);
        Ticks(1, true);
        Assert.Equal(new[] { "plain@1", "plain@2", "fix@3" }, log);
    }

    /// <summary>
    /// Returns the number of frames until go loses its ActionTween, which happens once every queued
    /// action is done. Returns -1 if the component is still there after max frames.
    /// </summary>
    static int RunUntilDone(GameObject go, int max = 12)
    {
        int start = Time.frameCount;
        for (int i = 1; i <= max; i++)
        {
            Engine.Frame(Step);
            if (go.GetComponent<ActionTween>() == null)
            {
                return Time.frameCount - start;
            }
        }
        return -1;
    }

    static ActionHandler Mark(string name)
    {
        return () => log.Add(name + "@" + Time.frameCount);
    }

    [Fact]
    public void ActionManagerPlaysTweenAndRemovesIt()
    {
        TestHost.Reset();
        log.Clear();
        GameObject go = new GameObject("unit");
        // Speed 1 at 90 degrees with range 50 gives 0.5 units. At 0.25 per frame that takes two
        // frames and ends at (0, 0.5, 0).
        ActionManager.AddAction(go, ActionFactory.MoveAction(1f, 90f, 50f, 1, go, Mark("done")));
        Assert.Equal(2, RunUntilDone(go));
        Assert.Equal(new Vector3(0, 0.5f, 0), go.transform.localPosition);
        Assert.Equal(new[] { "done@2" }, log);
        // Below the x axis an angle points down: -45 mirrors 45.
        Assert.Equal(new Vector3(1, -ActionFactory.Vector(45f).y, 0), ActionFactory.Vector(-45f));
    }

    [Fact]
    public void ActionTweenPlaysParallelAndSequenceWithHandlers()
    {
        TestHost.Reset();
        log.Clear();
        // A second AddAction joins the running one: both move at once.
        GameObject both = new GameObject("both");
        // Both actions run over frames 1 to 4: x finishes its 0.5 at frame 2 and y its 1.0 (range
        // 100) at frame 4, giving (0.5, 1).
        ActionManager.AddAction(both, ActionFactory.MoveAction(1f, 0f, 50f, 1, both, Mark("x")));
        ActionManager.AddAction(both, ActionFactory.MoveAction(1f, 90f, 100f, 1, both, Mark("y")));
        Assert.Equal(4, RunUntilDone(both));
        Assert.Equal(new Vector3(0.5f, 1f, 0), both.transform.localPosition);
        Assert.Equal(new[] { "x@2", "y@4" }, log);

        // A stack plays in the order given, the next starting after the last stops.
        log.Clear();
        GameObject seq = new GameObject("seq");
        // seq starts at frame 5, so first ends at 6 and second at 8.
        ActionManager.AddActionStack(seq, ActionFactory.MoveAction(1f, 0f, 50f, 1, seq, Mark("first")),
            ActionFactory.MoveAction(1f, 90f, 50f, 1, seq, Mark("second")));
        Assert.Equal(4, RunUntilDone(seq));
        Assert.Equal(new Vector3(0.5f, 0.5f, 0), seq.transform.localPosition);
        Assert.Equal(new[] { "first@6", "second@8" }, log);

        // A stack added while one plays follows what is left of it.
        log.Clear();
        GameObject more = new GameObject("more");
        ActionManager.AddActionStack(more, ActionFactory.MoveAction(1f, 0f, 50f, 1, more, Mark("first")),
            ActionFactory.MoveAction(1f, 90f, 50f, 1, more, Mark("second")));
        Engine.Frame(Step);
        // first is one frame in, so third queues behind second. From frame 9 that totals five
        // frames: first@10, second@12, third@14.
        ActionManager.AddActionStack(more, ActionFactory.MoveAction(1f, 180f, 50f, 1, more, Mark("third")));
        Assert.Equal(5, RunUntilDone(more));
        Assert.Equal(new[] { "first@10", "second@12", "third@14" }, log);

        // A list calls its handler once, when the last action stops.
        log.Clear();
        GameObject list = new GameObject("list");
        // scale ends in two frames as in the single-tween case, and move covers 1.0 in four. The
        // list handler runs in the same frame as the last action.
        ActionManager.AddActionList(list, new List<ISceneAction> {
            ActionFactory.ScaleAction(0.5f, new Vector3(2, 2, 2), 1, list, Mark("scale")),
            ActionFactory.MoveAction(1f, 0f, 100f, 1, list, Mark("move")) }, () => log.Add("all@" + Time.frameCount));
        Assert.Equal(4, RunUntilDone(list));
        Assert.Equal(new[] { "scale@16", "move@18", "all@18" }, log);
    }

    [Theory]
    [InlineData("move", 6)]
    [InlineData("moveRange0", -1)]
    [InlineData("track", 5)]
    [InlineData("trackLost", 2)]
    [InlineData("color", 4)]
    [InlineData("sine", -1)]
    [InlineData("swing", 2)]
    [InlineData("scale", 2)]
    [InlineData("hurt", 2)]
    [InlineData("shake", 2)]
    [InlineData("moveToPoint", 3)]
    public void EachTweenStopsByItsRule(string kind, int frames)
    {
        TestHost.Reset();
        GameObject go = new GameObject(kind);
        SpriteRenderer render = go.AddComponent<SpriteRenderer>();
        Material original = new Material();
        render.material = original;
        GameObject track = new GameObject("track");
        // With 0.25 steps toward x 1.1, the follower stands 0.1 short after four frames.
        track.transform.position = new Vector3(1.1f, 0, 0);
        int calls = 0;
        ActionHandler h = () => calls++;
        ISceneAction action = null;
        // This default serves trackLost, which leaves nothing to measure.
        Func<bool> ended = () => true;
        switch (kind)
        {
            case "move": // out 0.5, then back across 1.0
                action = ActionFactory.MoveAction(1f, 0f, 50f, 2, go, h);
                ended = () => go.transform.localPosition == new Vector3(-0.5f, 0, 0);
                break;
            case "moveRange0": // never stops, handler every frame
                action = ActionFactory.MoveAction(1f, 0f, 0f, 1, go, h);
                ended = () => calls == 12;
                break;
            case "track": // within 0.2 of the target, after the frame's step
                // The follower is at 0.25, 0.5, 0.75 and 1.0 after four frames. The fifth frame
                // still steps, to 1.25, and then the action stops.
                action = ActionFactory.TrackAction(1f, track, null, Vector3.zero, true, go, h);
                ended = () => go.transform.position == new Vector3(1.25f, 0, 0);
                break;
            case "trackLost": // follows until the target is gone
                action = ActionFactory.TrackAction(1f, track, null, Vector3.zero, false, go, h);
                GameObject.Destroy(track);
                break;
            case "color": // fade there and back
                action = ActionFactory.ColorAction(0.5f, Color.black, 2, go, h);
                ended = () => render.color == Color.white;
                break;
            case "sine": // waves about its local start under a raised parent
                GameObject raised = new GameObject("raised");
                raised.transform.position = new Vector3(0, 5, 0);
                go.transform.parent = raised.transform;
                go.transform.localPosition = Vector3.zero;
                action = ActionFactory.SineAction(1f, go, 1f, 1f, 1, h);
                // Local y is checked because world y sits near 5 under the raised parent. With
                // amplitude 1 the wave never ends, so the handler is never called.
                ended = () => calls == 0 && Mathf.Abs(go.transform.localPosition.y) <= 1f;
                break;
            case "swing": // 45 degrees out
                action = ActionFactory.SwingAction(90f, 45f, 1, 1, go, h);
                // 315 is -45 degrees wrapped into 0 to 360.
                ended = () => go.transform.localEulerAngles.z == 315f;
                break;
            case "scale":
                action = ActionFactory.ScaleAction(0.5f, new Vector3(2, 2, 2), 1, go, h);
                ended = () => go.transform.localScale == new Vector3(2, 2, 2);
                break;
            case "hurt": // one swap: ends on the hurt material
                action = ActionFactory.HurtAction(0.3f, 1, go, h);
                ended = () => render.material != null && render.material != original;
                break;
            case "shake": // back to the start when time runs out
                go.transform.localPosition = new Vector3(3, 0, 0);
                action = ActionFactory.ShakeAction(0.1f, 0.5f, go, h);
                ended = () => go.transform.localPosition == new Vector3(3, 0, 0);
                break;
            case "moveToPoint": // within 1 unit
                action = ActionFactory.MoveToPoint(4f, go, new Vector3(3, 0, 0), h);
                // Speed 4 covers 1 unit per 0.25 frame. The run ends after three frames at x 2,
                // one unit from the point.
                ended = () => go.transform.localPosition == new Vector3(2, 0, 0);
                break;
        }
        ActionManager.AddAction(go, action);
        // An expected -1 marks the two kinds that still run after 12 frames.
        Assert.Equal(frames, RunUntilDone(go));
        Assert.True(ended(), kind);
        // Each tween that ends calls its handler exactly once. The endless ones are checked by
        // ended instead.
        if (frames > 0)
        {
            Assert.Equal(1, calls);
        }
    }

    static Animator Animated(GameObject go, params AnimationClip[] clips)
    {
        Animator anim = go.AddComponent<Animator>();
        // The listeners find the clips through the controller's animationClips.
        anim.runtimeAnimatorController = new RuntimeAnimatorController { animationClips = clips };
        return anim;
    }

    [Fact]
    public void AnimationEventsCallLuaAndLuaColliderUpdatesUntilDeleted()
    {
        TestHost.Reset();
        LuaMgr.Instance.Init();
        LuaScriptMgr lua = LuaMgr.Instance.GetLua();
        GameObject hero = new GameObject("hero");
        AnimationClip clip = new AnimationClip { name = "attack", length = 0.5f };
        Animated(hero, clip);
        AnimationEventListener listener = AnimationEventListener.Get(hero);
        listener.onStart = (LuaFunction)lua.DoString("return function() seen = (seen or '') .. 'start ' end")[0];
        listener.onComplete = (LuaFunction)lua.DoString("return function() seen = seen .. 'end' end")[0];
        // Get added the event pair to the clip, so sending each function name in order plays a
        // start and then a completion into Lua.
        foreach (AnimationEvent evt in clip.events)
        {
            hero.SendMessage(evt.functionName);
        }
        Assert.Equal("start end", lua.lua["seen"]);

        lua.lua["hero"] = hero;
        // GetCircleCollider yields a trigger circle of radius 2, renames the object to the tag and
        // sets layer 8, as asserted below.
        lua.DoString("area = LuaCollider.GetCircleCollider(hero, 2, 'area') area.onUpdate = function() ticks = (ticks or 0) + 1 end");
        TestHost.Frames(2);
        CircleCollider2D circle = hero.GetComponent<CircleCollider2D>();
        Assert.True(circle.isTrigger);
        Assert.Equal(2f, circle.radius);
        Assert.Equal("area", hero.name);
        Assert.Equal(8, hero.layer);
        lua.DoString("LuaCollider.DeleteLuaCollider(area)");
        TestHost.Frames(2);
        // Only the two frames before DeleteLuaCollider ran onUpdate, and the delete also removed
        // the component.
        Assert.Equal(2.0, lua.lua["ticks"]);
        Assert.Null(hero.GetComponent<LuaCollider>());
    }

    [Fact]
    public void EventsGoOnceOnTheNamedOrFirstClip()
    {
        TestHost.Reset();
        GameObject go = new GameObject("hero");
        AnimationClip idle = new AnimationClip { name = "idle" };
        AnimationClip attack = new AnimationClip { name = "attack", length = 0.75f };
        Animator anim = Animated(go, idle, attack);
        AnimationEventListener first = AnimationEventListener.Get(go, "attack");
        // Get returns the listener already on the object rather than adding another.
        Assert.Same(first, AnimationEventListener.Get(go, "attack"));
        AnimationEventListenerX x = AnimationEventListenerX.Get(go, "attack");
        Assert.Empty(idle.events);
        // Events sit at time 0 and at the clip's length, 0.75.
        Assert.Equal(new[] { "OnStart@0", "OnComplete@0.75" }, Array.ConvertAll(attack.events, e => e.functionName + "@" + e.time));
        // A missing name and no name both fall back to the first clip, idle. It ends with one
        // pair, so a clip gets its events once whichever listener asks.
        AnimationEventListenerX.Get(go, "missing");
        AnimationEventListener.Get(go);
        Assert.Equal(2, idle.events.Length);
        Assert.Equal(2, attack.events.Length);

        // The C# listener hands its subscribers the clip playing.
        List<string> got = new List<string>();
        x.onStart += (g, c) => got.Add("start " + g.name + " " + c.name);
        x.onComplete += (g, c) => got.Add("end " + g.name + " " + c.name);
        // Playing attack makes it the clip passed, with the game object, to each subscriber.
        anim.Play("attack");
        go.SendMessage("OnStart");
        go.SendMessage("OnComplete");
        Assert.Equal(new[] { "start hero attack", "end hero attack" }, got);
    }

    [Fact]
    public void CameraAndCollisionListenersPassEachMessageAndRectangleIsTrigger()
    {
        TestHost.Reset();
        GameObject go = new GameObject("enemy");
        List<string> got = new List<string>();
        CameraEventListener cam = CameraEventListener.Get(go);
        Assert.Same(cam, CameraEventListener.Get(go));
        cam.onEnter += g => got.Add("visible " + g.name);
        cam.onExit += g => got.Add("invisible " + g.name);
        CollisionEventListener col = CollisionEventListener.Get(go);
        Assert.Same(col, CollisionEventListener.Get(go));
        col.onEnterCollision += (g, c) => got.Add("enter " + c.gameObject.name);
        col.onStayCollision += (g, c) => got.Add("stay " + c.gameObject.name);
        col.onExitCollision += (g, c) => got.Add("exit " + c.gameObject.name);
        col.onEnterTrigger += (g, c) => got.Add("tenter " + c.name);
        col.onStayTrigger += (g, c) => got.Add("tstay " + c.name);
        col.onExitTrigger += (g, c) => got.Add("texit " + c.name);
        GameObject wall = new GameObject("wall");
        // From Rect(2, 3, 4, 5) the box size comes from width and height, (4, 5). The offset is
        // the vector argument, not the rect's x and y.
        LuaCollider rect = LuaCollider.GetRectangleCollider(wall, new Rect(2, 3, 4, 5), new Vector2(1, 0), "wall");
        Collision2D hit = new Collision2D { collider = rect.boxCollider };
        foreach (string m in new[] { "OnBecameVisible", "OnBecameInvisible" })
        {
            go.SendMessage(m);
        }
        foreach (string m in new[] { "OnCollisionEnter2D", "OnCollisionStay2D", "OnCollisionExit2D" })
        {
            // Collision messages carry a Collision2D, so handlers reach the other object through
            // collider.gameObject. Trigger messages below carry the collider itself.
            go.SendMessage(m, hit);
        }
        foreach (string m in new[] { "OnTriggerEnter2D", "OnTriggerStay2D", "OnTriggerExit2D" })
        {
            go.SendMessage(m, rect.boxCollider);
        }
        Assert.Equal(new[] { "visible enemy", "invisible enemy", "enter wall", "stay wall", "exit wall",
            "tenter wall", "tstay wall", "texit wall" }, got);
        Assert.True(rect.boxCollider.isTrigger);
        Assert.Equal(new Vector2(1, 0), rect.boxCollider.offset);
        Assert.Equal(new Vector2(4, 5), rect.boxCollider.size);
        Assert.Equal(8, wall.layer);
    }
}
