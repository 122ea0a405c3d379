/*
 * Keeps a single list of timers, each counting down its remaining seconds. DoUpdate advances the
 * normal timers and DoFixUpdate advances those marked by SetFixTimer, so each timer advances in
 * only one of them. A callback fires when its countdown reaches zero, and then the countdown
 * restarts with interval added, or the timer is removed after count calls. Timers are identified
 * by the int ids that AddTimer and AddDeltaTimer return.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Utils
{
    /// <summary>
    /// 定时器: 每个定时器在 start 秒后第一次回调, 之后每 interval 秒回调一次, 共 count 次(0 为不限次数)。
    /// AddTimer 按不受缩放的时间计时, AddDeltaTimer 按 Time.deltaTime 计时; 定点定时器在 DoFixUpdate 中计时。
    /// </summary>
    public class Timer
    {
        class TimerItem
        {
            public int id;
            public float interval;
            public int count;
            public int called;
            /// <summary>
            /// Seconds left until the next callback; it starts at the start argument.
            /// </summary>
            public float remain;
            /// <summary>
            /// True for AddDeltaTimer, which counts scaled Time.deltaTime; false counts
            /// Time.unscaledDeltaTime.
            /// </summary>
            public bool delta;
            public bool fix;
            public bool paused;
            /// <summary>
            /// Needed because Tick walks a copy of the list, so a timer cancelled by an earlier
            /// callback in the same tick is skipped.
            /// </summary>
            public bool cancelled;
            public Action callback;
        }

        private static Timer instance = null;

        private List<TimerItem> timers = new List<TimerItem>();
        private int lastId = 0;

        public static Timer Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new Timer();
                }
                return instance;
            }
        }

        /// <summary>
        /// Empties the list but keeps lastId, so ids handed out later do not repeat earlier ones.
        /// </summary>
        public void Init()
        {
            timers.Clear();
        }

        public int AddTimer(float interval, int count, float start, Action callback)
        {
            return Add(interval, count, start, callback, false);
        }

        public int AddDeltaTimer(float interval, int count, float start, Action callback)
        {
            return Add(interval, count, start, callback, true);
        }

        private int Add(float interval, int count, float start, Action callback, bool delta)
        {
            TimerItem item = new TimerItem();
            // Ids start at 1 and only grow, so 0 never names a timer.
            item.id = ++lastId;
            item.interval = interval;
            item.count = count;
            item.remain = start;
            item.delta = delta;
            item.callback = callback;
            timers.Add(item);
            return item.id;
        }

        /// <summary>
        /// From then on the timer counts Time.fixedDeltaTime in DoFixUpdate, and DoUpdate skips it.
        /// </summary>
        public void SetFixTimer(int tid)
        {
            TimerItem item = Find(tid);
            if (item != null)
            {
                item.fix = true;
            }
        }

        public void CancelTimer(int tid)
        {
            TimerItem item = Find(tid);
            if (item != null)
            {
                item.cancelled = true;
                timers.Remove(item);
            }
        }

        public void CancelAllTimer()
        {
            foreach (TimerItem item in timers)
            {
                item.cancelled = true;
            }
            timers.Clear();
        }

        public void PauseTimer(int tid)
        {
            TimerItem item = Find(tid);
            if (item != null)
            {
                item.paused = true;
            }
        }

        public void RecoverTimer(int tid)
        {
            TimerItem item = Find(tid);
            if (item != null)
            {
                item.paused = false;
            }
        }

        public void PauseAllTimer()
        {
            foreach (TimerItem item in timers)
            {
                item.paused = true;
            }
        }

        public void RecoverAllTimer()
        {
            foreach (TimerItem item in timers)
            {
                item.paused = false;
            }
        }

        public void DoUpdate()
        {
            Tick(false);
        }

        public void DoFixUpdate()
        {
            Tick(true);
        }

        private TimerItem Find(int tid)
        {
            return timers.Find(t => t.id == tid);
        }

        private void Tick(bool fix)
        {
            // 回调中可以增加或取消定时器, 所以遍历副本
            foreach (TimerItem item in timers.ToArray())
            {
                if (item.cancelled || item.paused || item.fix != fix)
                {
                    continue;
                }
                // A fix timer always uses fixedDeltaTime, whatever its delta flag.
                float step = fix ? Time.fixedDeltaTime : (item.delta ? Time.deltaTime : Time.unscaledDeltaTime);
                item.remain -= step;
                if (item.remain > 0f)
                {
                    continue;
                }
                item.called++;
                // A count of 0 or less never ends. On the last call the timer is removed before
                // its callback runs.
                if (item.count > 0 && item.called >= item.count)
                {
                    CancelTimer(item.id);
                }
                else
                {
                    // Overshoot carries into the next interval: with interval 1, remain 0.2 and
                    // step 0.3, remain becomes -0.1 and then 0.9. After a long frame (remain -2)
                    // it clamps to 0, so at most one callback fires per tick.
                    item.remain = Mathf.Max(item.remain + item.interval, 0f);
                }
                // Runs after the bookkeeping, so the callback can cancel or add timers, including
                // its own.
                item.callback();
            }
        }
    }
}
