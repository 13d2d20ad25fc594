// Stands in for the engine's coroutine and Invoke machinery: the yield instructions and the
// scheduler that resumes coroutines and fires Invoke timers on the stand-in's frame clock.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    /// <summary>Waits the given seconds of scaled game time.</summary>
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;

        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    /// <summary>Asset operations (Resources.UnloadUnusedAssets): the stand-in's are done at once.</summary>
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get { return true; } }
    }

    /// <summary>A running coroutine, as returned by StartCoroutine; yielding it waits until it ends.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_owner;
        internal IEnumerator m_routine;
        internal Scheduler.Wait m_wait;
        internal int m_frame;
        internal double m_due;
        internal Func<bool> m_until;
        internal Coroutine m_waiter;
        internal bool m_done;

        internal Coroutine() { }
    }

    internal static class Scheduler
    {
        internal enum Wait
        {
            NextFrame,
            Seconds,
            EndOfFrame,
            Child,
            Until
        }

        sealed class Timer
        {
            internal MonoBehaviour owner;
            internal string name;
            internal MethodInfo method;
            internal double due;
            internal float rate;
            internal int frame;
        }

        static readonly List<Coroutine> s_routines = new List<Coroutine>();
        static readonly List<Timer> s_timers = new List<Timer>();

        /// <summary>The frame a wait counts from: the running one, or the last one between frames.</summary>
        internal static int Now { get { return EngineHost.s_inFrame ? Time.frameCount : Time.frameCount - 1; } }

        #region coroutines

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null)
            {
                Debug.LogError("StartCoroutine: the routine is null");
                return null;
            }
            if (owner.gameObject == null || !owner.gameObject.activeInHierarchy || owner.m_destroyed)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine();
            c.m_owner = owner;
            c.m_routine = routine;
            s_routines.Add(c);
            Resume(c);
            return c;
        }

        static void Resume(Coroutine c)
        {
            while (!c.m_done)
            {
                bool more;
                try
                {
                    more = c.m_routine.MoveNext();
                }
                catch (Exception e)
                {
                    // A failed routine ends; a routine waiting on it keeps waiting, as in the engine.
                    Debug.LogException(e, c.m_owner);
                    End(c);
                    return;
                }
                if (!more)
                {
                    End(c);
                    Coroutine waiter = c.m_waiter;
                    if (waiter != null && !waiter.m_done && waiter.m_wait == Wait.Child)
                        Resume(waiter);
                    return;
                }
                if (SetWait(c, c.m_routine.Current))
                    return;
            }
        }

        /// <summary>Sets what c waits for after yielding y; false when it goes on at once.</summary>
        static bool SetWait(Coroutine c, object y)
        {
            c.m_frame = Now;
            if (y is WaitForSeconds)
            {
                c.m_wait = Wait.Seconds;
                c.m_due = Time.s_time + ((WaitForSeconds)y).m_Seconds;
            }
            else if (y is WaitForEndOfFrame)
            {
                c.m_wait = Wait.EndOfFrame;
                c.m_frame = EngineHost.s_inEndOfFrame ? Time.frameCount + 1 : Time.frameCount;
            }
            else if (y is Coroutine || y is IEnumerator)
            {
                Coroutine child = y as Coroutine ?? Start(c.m_owner, (IEnumerator)y);
                if (child == null)
                {
                    c.m_wait = Wait.NextFrame;
                }
                else if (child.m_done)
                {
                    return false;
                }
                else
                {
                    c.m_wait = Wait.Child;
                    child.m_waiter = c;
                }
            }
            else if (y is AsyncOperation)
            {
                AsyncOperation op = (AsyncOperation)y;
                c.m_wait = Wait.Until;
                c.m_until = () => op.isDone;
            }
            else if (y is WWW)
            {
                WWW www = (WWW)y;
                c.m_wait = Wait.Until;
                c.m_until = () => www.isDone;
            }
            else
            {
                c.m_wait = Wait.NextFrame;
            }
            return true;
        }

        static void End(Coroutine c)
        {
            c.m_done = true;
            s_routines.Remove(c);
        }

        static void ResumeWhere(Func<Coroutine, bool> ready)
        {
            foreach (Coroutine c in s_routines.ToArray())
            {
                if (!c.m_done && ready(c))
                    Resume(c);
            }
        }

        /// <summary>In the frame, after Update: yield null, WaitForSeconds, operations, then Invoke timers.</summary>
        internal static void RunFrame()
        {
            ResumeWhere(c => Time.frameCount > c.m_frame
                && (c.m_wait == Wait.NextFrame
                    || (c.m_wait == Wait.Seconds && Time.s_time >= c.m_due - Time.Epsilon)
                    || (c.m_wait == Wait.Until && c.m_until())));
            RunTimers();
        }

        /// <summary>The end of the frame, after OnGUI.</summary>
        internal static void RunEndOfFrame() { ResumeWhere(c => c.m_wait == Wait.EndOfFrame && c.m_frame <= Time.frameCount); }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (Coroutine c in s_routines.ToArray())
            {
                if (ReferenceEquals(c.m_owner, owner))
                    End(c);
            }
        }

        #endregion

        #region Invoke

        internal static void Invoke(MonoBehaviour owner, string name, float delay, float rate)
        {
            MethodInfo m = Engine.Pick(Engine.FindMethods(owner.GetType(), name), false, null);
            if (m == null)
            {
                Debug.LogError("Trying to Invoke method: " + owner.GetType().Name + "." + name + " couldn't be called.");
                return;
            }
            Timer t = new Timer();
            t.owner = owner;
            t.name = name;
            t.method = m;
            // Invoke delays count on the same fixed scaled clock. A repeating timer adds its rate
            // to its due time and fires at most once a frame. So a rate of 0.01 is called once per
            // 1/30 s frame and falls further behind its due time.
            t.due = Time.s_time + delay;
            t.rate = rate;
            t.frame = Now;
            s_timers.Add(t);
        }

        static void RunTimers()
        {
            List<Timer> due = s_timers.FindAll(t => Time.frameCount > t.frame && Time.s_time >= t.due - Time.Epsilon);
            due.Sort((a, b) => a.due != b.due ? a.due.CompareTo(b.due) : s_timers.IndexOf(a).CompareTo(s_timers.IndexOf(b)));
            foreach (Timer t in due)
            {
                if (!s_timers.Contains(t))
                    continue;
                if (t.owner.m_destroyed)
                {
                    s_timers.Remove(t);
                    continue;
                }
                if (t.rate < 0f)
                {
                    s_timers.Remove(t);
                }
                else
                {
                    t.due += t.rate;
                    t.frame = Time.frameCount;
                }
                Engine.Call(t.owner, t.method, null);
            }
        }

        internal static void CancelInvoke(MonoBehaviour owner, string name)
        {
            s_timers.RemoveAll(t => ReferenceEquals(t.owner, owner) && (name == null || t.name == name));
        }

        #endregion

        internal static void CancelAll(MonoBehaviour owner)
        {
            StopAll(owner);
            s_timers.RemoveAll(t => ReferenceEquals(t.owner, owner));
        }

        internal static void Clear()
        {
            foreach (Coroutine c in s_routines)
            {
                c.m_done = true;
            }
            s_routines.Clear();
            s_timers.Clear();
        }
    }
}
