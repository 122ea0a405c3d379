/*
 * A MonoBehaviour that drives scene actions every frame in one of three modes, tried in priority
 * order: a single Action, then a list whose actions all play together, then a stack played one at
 * a time. A finished action has DestroyAction called on it; for SceneAction subclasses this also
 * clears Action on this component and fires the action's handler. Once a mode has nothing left to
 * play, the component destroys itself, so the next ActionManager call adds a fresh one.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ActionTween : MonoBehaviour
{
    ISceneAction action;
    public Stack<ISceneAction> actionStack;
    public List<ISceneAction> actionList;
    ISceneAction stackAction;
    AnimationHandler handler;
    bool isSkillMove;
    /// <summary>
    /// This reused buffer collects finished actions so they are not removed from actionList while
    /// the loop is still indexing it.
    /// </summary>
    List<ISceneAction> removeList = new List<ISceneAction>();

    public bool IsSkillMove
    {
        get { return isSkillMove; }
        set { isSkillMove = value; }
    }

    void Update()
    {
        // A set Action hides any list or stack until it is cleared.
        if (action != null)
        {
            PlayAction();
        }
        else if (actionList != null)
        {
            PlayActionList();
        }
        else if (actionStack != null)
        {
            PlayActionStack();
        }
    }

    public ISceneAction Action
    {
        get { return action; }
        set { action = value; }
    }

    public void ActionStack(params ISceneAction[] actionStack)
    {
        if (this.actionStack == null)
        {
            this.actionStack = new Stack<ISceneAction>();
        }
        // Pushed back to front under the actions still waiting, so a sequence added while another
        // plays follows it. With none playing the first argument is popped and played first; an
        // empty array then makes Pop throw.
        ISceneAction[] waiting = this.actionStack.ToArray();
        this.actionStack.Clear();
        for (int i = actionStack.Length; i > 0; i--)
        {
            this.actionStack.Push(actionStack[i - 1]);
        }
        for (int i = waiting.Length; i > 0; i--)
        {
            this.actionStack.Push(waiting[i - 1]);
        }
        if (stackAction == null)
        {
            stackAction = this.actionStack.Pop();
        }
    }

    public void ActionList(List<ISceneAction> actionList, AnimationHandler handler)
    {
        if (this.actionList == null)
        {
            this.actionList = new List<ISceneAction>();
        }
        // The caller's list is stored by reference, replacing the list allocated just above, so
        // later removals also shrink the caller's list.
        this.actionList = actionList;
        // Only the first handler is kept, and later handlers are ignored while one is set.
        if (this.handler == null)
        {
            this.handler = handler;
        }
    }

    public void AddAction(ISceneAction action)
    {
        if (actionList == null)
        {
            actionList = new List<ISceneAction>();
        }
        actionList.Add(action);
    }

    void PlayAction()
    {
        action.PlayAction();
        if (action.Stop)
        {
            action.DestroyAction();
            // The component stays only when a non-empty list is waiting, and Update then moves on
            // to the list next frame.
            if ((action == null && actionList == null) || (actionList != null && actionList.Count == 0))
            {
                Destroy(GetComponent<ActionTween>());
            }
        }
    }

    void PlayActionList()
    {
        // Every action advances once per frame, and those that report Stop are finished and set
        // aside for removal after the loop.
        for (int i = 0; i < actionList.Count; i++)
        {
            actionList[i].PlayAction();
            if (actionList[i].Stop)
            {
                removeList.Add(actionList[i]);
                actionList[i].DestroyAction();
            }
        }
        if (removeList.Count != 0)
        {
            foreach (ISceneAction finished in removeList)
            {
                actionList.Remove(finished);
            }
            removeList.Clear();
        }
        // The handler may add new actions to this same list through AddAction, so the count is
        // checked again before the component destroys itself.
        if (actionList.Count == 0)
        {
            if (handler != null)
            {
                handler();
            }
            if (actionList.Count == 0)
            {
                Destroy(GetComponent<ActionTween>());
            }
        }
    }

    void PlayActionStack()
    {
        stackAction.PlayAction();
        if (stackAction.Stop)
        {
            stackAction.DestroyAction();
            // The next stack entry is popped only after the current one finishes, and it starts
            // playing on the following frame.
            if (actionStack.Count == 0)
            {
                Destroy(GetComponent<ActionTween>());
            }
            else
            {
                stackAction = actionStack.Pop();
            }
        }
    }
}
