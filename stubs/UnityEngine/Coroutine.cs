// Stand-in for Unity's coroutines and yield instructions.
using System;
using System.Collections;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        internal bool done;
        Coroutine m_waiter;
        object m_wait;
        int m_frame;
        float m_until;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
        }

        internal void Stop()
        {
            done = true;
        }

        /// <summary>Resumes the routine if what it waits on is over; endOfFrame is the WaitForEndOfFrame pass.</summary>
        internal void Tick(bool endOfFrame)
        {
            if (done)
                return;
            object w = m_wait;
            if (w is WaitForEndOfFrame)
            {
                if (!endOfFrame)
                    return;
            }
            else if (endOfFrame)
                return;
            else if (w == null)
            {
                if (Time.frameCount <= m_frame)
                    return;
            }
            else if (w is WaitForSeconds)
            {
                if (Time.time < m_until)
                    return;
            }
            else if (w is Coroutine co)
            {
                if (!co.done)
                    return;
            }
            else if (w is CustomYieldInstruction cy)
            {
                if (cy.keepWaiting)
                    return;
            }
            else if (w is AsyncOperation op)
            {
                if (!op.isDone)
                    return;
            }
            else if (Time.frameCount <= m_frame)
                return;
            Run();
        }

        /// <summary>Runs the routine to its next yield.</summary>
        internal void Run()
        {
            bool more;
            try
            {
                more = routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                more = false;
            }
            if (done || !more)
            {
                Finish();
                return;
            }
            m_frame = Time.frameCount;
            m_wait = routine.Current;
            if (m_wait is WaitForSeconds ws)
                m_until = Time.time + ws.m_seconds;
            else if (m_wait is IEnumerator nested && !(m_wait is CustomYieldInstruction))
                m_wait = owner.StartCoroutine(nested);
            if (m_wait is Coroutine child)
            {
                if (child.done)
                    m_wait = null;
                else
                    child.m_waiter = this;
            }
        }

        /// <summary>Ends the routine; one waiting on it with yield return resumes at once.</summary>
        void Finish()
        {
            done = true;
            owner.m_coroutines.Remove(this);
            Coroutine waiter = m_waiter;
            m_waiter = null;
            if (waiter != null && !waiter.done && waiter.m_wait == this && waiter.owner && waiter.owner.gameObject.activeInHierarchy)
                waiter.Run();
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_seconds;

        public WaitForSeconds(float seconds)
        {
            m_seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public void Reset()
        {
        }
    }

    public sealed class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float m_until;

        public WaitForSecondsRealtime(float time)
        {
            m_until = Time.realtimeSinceStartup + time;
        }

        public override bool keepWaiting
        {
            get { return Time.realtimeSinceStartup < m_until; }
        }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> m_predicate;

        public WaitUntil(Func<bool> predicate)
        {
            m_predicate = predicate;
        }

        public override bool keepWaiting
        {
            get { return !m_predicate(); }
        }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> m_predicate;

        public WaitWhile(Func<bool> predicate)
        {
            m_predicate = predicate;
        }

        public override bool keepWaiting
        {
            get { return m_predicate(); }
        }
    }

    /// <summary>A scene load or unload; the SceneManager stand-in moves it on each frame.</summary>
    public class AsyncOperation : YieldInstruction
    {
        internal float m_progress;
        internal bool m_done;
        internal int m_frames;

        public bool isDone
        {
            get { return m_done; }
        }

        public float progress
        {
            get { return m_progress; }
        }

        /// <summary>
        /// Nothing in this file reads this setting. In Unity, setting it to false holds a scene
        /// load at progress 0.9, with isDone false, until it is set back to true.
        /// </summary>
        public bool allowSceneActivation { get; set; } = true;

        internal void Complete()
        {
            m_progress = 1f;
            m_done = true;
        }
    }
}
