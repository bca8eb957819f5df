// Stands in for the Unity engine: coroutines and what they may yield.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    /// <summary>
    /// Unity's CustomYieldInstruction also implements IEnumerator; this one has only keepWaiting,
    /// which the coroutine loop polls each frame.
    /// </summary>
    public abstract class CustomYieldInstruction
    {
        public abstract bool keepWaiting { get; }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> predicate;

        public WaitWhile(Func<bool> predicate)
        {
            this.predicate = predicate;
        }

        public override bool keepWaiting { get { return predicate(); } }
    }

    // Resumes after Update: yield null and other objects a frame later, WaitForSeconds when the time has come,
    // WaitForEndOfFrame at the end of the frame, a nested IEnumerator or Coroutine when it ends (at once),
    // CustomYieldInstruction when it stops waiting, AsyncOperation when done.
    public sealed class Coroutine : YieldInstruction
    {
        static readonly List<Coroutine> all = new List<Coroutine>();
        MonoBehaviour owner;
        IEnumerator routine;
        object current;
        int frame;
        float until;
        Coroutine nested;
        Coroutine waiter;
        internal bool done;

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null)
            {
                return null;
            }
            if (!owner.gameObject.activeInHierarchy)
            {
                // Unity reports this as an error; this stub prints it through Debug.Log to
                // standard output.
                Debug.Log("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = owner, routine = routine };
            owner.routines.Add(c);
            all.Add(c);
            c.Advance();
            return c;
        }

        void Advance()
        {
            bool more;
            try
            {
                more = routine.MoveNext();
            }
            catch (Exception e)
            {
                Engine.Log(e);
                more = false;
            }
            if (done)
            {
                return;
            }
            if (!more)
            {
                Finish();
                return;
            }
            current = routine.Current;
            frame = Time.frameCount;
            nested = null;
            if (current is WaitForSeconds w)
            {
                until = Time.time + w.seconds;
            }
            else if (current is IEnumerator e)
            {
                current = nested = Start(owner, e);
            }
            if (current is Coroutine c && !c.done)
            {
                c.waiter = this;
            }
        }

        void Finish()
        {
            Stop();
            var w = waiter;
            waiter = null;
            if (w != null && !w.done && w.current == this)
            {
                w.Advance();
            }
        }

        internal void Stop()
        {
            if (!done)
            {
                done = true;
                owner.routines.Remove(this);
                nested?.Stop();
            }
        }

        bool Ready()
        {
            switch (current)
            {
                case WaitForSeconds _:
                    return Time.frameCount > frame && Time.time >= until;
                case CustomYieldInstruction y:
                    return Time.frameCount > frame && !y.keepWaiting;
                case Coroutine c:
                    return c.done;
                case AsyncOperation a:
                    return a.isDone;
                default:
                    return Time.frameCount > frame;
            }
        }

        internal static void RunAll(bool endOfFrame)
        {
            foreach (var c in all.ToArray())
            {
                if (c.done || c.current is WaitForEndOfFrame != endOfFrame)
                {
                    continue;
                }
                if (!c.owner.gameObject.activeInHierarchy)
                {
                    c.Stop();
                    continue;
                }
                bool ready;
                try
                {
                    ready = endOfFrame || c.Ready();
                }
                catch (Exception e)
                {
                    Engine.Log(e);
                    c.Stop();
                    continue;
                }
                if (ready)
                {
                    c.Advance();
                }
            }
            all.RemoveAll(c => c.done);
        }
    }
}
