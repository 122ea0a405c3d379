/*
 * Static helpers that find the ActionTween on a GameObject, adding one if needed, and give it work
 * in one of three modes. AddAction sets a single action, or moves into parallel list mode once a
 * second action arrives. AddActionStack queues actions to play one after another, and
 * AddActionList plays a whole list in parallel with an optional handler.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class ActionManager
{
    public static void AddAction(GameObject go, ISceneAction action, bool isReset = false, bool isSkillMove = false)
    {
        ActionTween actionComponent = go.GetComponent<ActionTween>();
        if (actionComponent == null)
        {
            actionComponent = go.AddComponent<ActionTween>();
            actionComponent.Action = action;
            actionComponent.IsSkillMove = isSkillMove;
        }
        else
        {
            // If a list already exists, the new action joins it and plays alongside the others.
            if (actionComponent.actionList != null)
            {
                actionComponent.AddAction(action);
            }
            else
            {
                if (actionComponent.Action == null)
                {
                    actionComponent.Action = action;
                }
                else
                {
                    // isReset swaps in the new action without calling DestroyAction on the old
                    // one, so the old handler never fires.
                    if (isReset)
                    {
                        actionComponent.Action = action;
                    }
                    else
                    {
                        // The running single action and the new one both move into the list, and
                        // Action is cleared so Update switches to PlayActionList next frame.
                        actionComponent.AddAction(actionComponent.Action);
                        actionComponent.AddAction(action);
                        actionComponent.Action = null;
                    }

                }
            }
            // The flag is overwritten on every call, so the most recent caller decides it.
            actionComponent.IsSkillMove = isSkillMove;
        }
    }

    public static void AddActionStack(GameObject go, params ISceneAction[] actionStack)
    {
        ActionTween actionComponent = go.GetComponent<ActionTween>();
        if (actionComponent == null)
        {
            actionComponent = go.AddComponent<ActionTween>();
        }
        actionComponent.ActionStack(actionStack);
    }

    public static void AddActionList(GameObject go,List<ISceneAction> actionList,AnimationHandler handler = null)
    {
        ActionTween actionComponent = go.GetComponent<ActionTween>();
        if (actionComponent == null)
        {
            actionComponent = go.AddComponent<ActionTween>();
        }
        actionComponent.ActionList(actionList,handler);
    }
}
