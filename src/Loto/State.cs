/*
 * Base for menu states: a state asks for a transition by raising OnGoToState with a target name,
 * and whatever handles that event performs it. With no subscriber, GoToState does nothing.
 * OnEnter, OnExit and Dispose are empty hooks.
 */
using System;

namespace Loto
{
    public abstract class State : IDisposable
    {
        public abstract string Name { get; }

        public delegate void OnGoToStateDelegate(string StateName);

        public event OnGoToStateDelegate OnGoToState;

        protected State()
        {
        }

        public virtual void OnEnter(State oldState)
        {
        }

        public virtual void OnExit(State newState)
        {
        }

        protected void GoToState(string StateName)
        {
            if (OnGoToState != null)
                OnGoToState(StateName);
        }

        public virtual void Dispose()
        {
        }
    }
}
