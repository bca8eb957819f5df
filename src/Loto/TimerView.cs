/*
 * Step timer driven by Update. While running, it adds frame time, scaled or unscaled depending on
 * Scale, and each time StepDuration is reached it advances CurrentStep and raises OnStep, followed
 * by OnFinish after the last step. Play raises OnStarted only when starting from a stopped state.
 * Pause and Resume change running without events, and Stop raises OnStop and then resets.
 */
using UnityEngine;


namespace Loto
{
    public class TimerView : MonoBehaviour, ITimer
    {

        /// <summary>
        /// True uses Time.deltaTime, which follows timeScale; false uses Time.unscaledDeltaTime.
        /// </summary>
        public bool Scale = true;

        #region ITimer implementation
        public event OnTimerStartDelegate OnStarted;

        public event OnTimerStepDelegate OnStep;

        public event OnTimerStopDelegate OnStop;

        public event OnTimerFinishDelegate OnFinish;

        void callOnStarted(int duration)
        {
            if (OnStarted != null)
                OnStarted(duration);
        }

        void callOnStep(int step)
        {
            if (OnStep != null)
                OnStep(step);
        }

        void callOnStop()
        {
            if (OnStop != null)
                OnStop();
        }

        void callOnFinish()
        {
            if (OnFinish != null)
                OnFinish();
        }

        public bool IsRunning
        {
            get;
            private set;
        }

        public float StepDuration
        {
            get;
            private set;
        }

        public int Steps
        {
            get;
            private set;
        }

        public float Elapsed
        {
            get;
            private set;
        }

        public int CurrentStep
        {
            get;
            private set;
        }

        public void Reset()
        {
            Elapsed = 0;
            CurrentStep = 0;
        }

        public void Reset(float stepDuration, int steps)
        {
            StepDuration = stepDuration;
            Steps = steps;
            Reset();
        }

        public void Restart()
        {
            Reset();
            Play();
        }

        public void Restart(float stepDuration, int steps)
        {
            Reset(stepDuration, steps);
            Play();
        }

        /// <summary>
        /// OnStarted receives the remaining milliseconds; for example, 0.5 s × (8 − 2) steps gives
        /// 3000.
        /// </summary>
        public void Play()
        {
            if(!IsRunning)
                callOnStarted((int)((StepDuration * 1000) * (Steps - CurrentStep)));
            IsRunning = true;
        }

        /// <summary>
        /// Unlike Play, raises no OnStarted.
        /// </summary>
        public void Resume()
        {
            IsRunning = true;
        }

        public void Play(float stepDuration, int steps)
        {
            StepDuration = stepDuration;
            Steps = steps;
            Play();
        }

        public void Pause()
        {
            IsRunning = false;
        }

        /// <summary>
        /// OnStop is raised before the state is cleared, so handlers still see the current
        /// CurrentStep and Elapsed.
        /// </summary>
        public void Stop()
        {
            callOnStop();
            IsRunning = false;
            Reset();
        }

        /// <summary>
        /// Always false, because steps advance in Update rather than through polling.
        /// </summary>
        public bool SyncStep()
        {
            return false;
        }

        void Update()
        {
            if (IsRunning)
            {
                Elapsed += Scale ?  Time.deltaTime : Time.unscaledDeltaTime;
                // Elapsed is set to 0 rather than reduced by StepDuration, so each step drops the
                // frame's overshoot and at most one step advances per frame.
                if (Elapsed >= StepDuration)
                {
                    Elapsed = 0;
                    CurrentStep++;
                    callOnStep(CurrentStep);
                    if(CurrentStep >= Steps)
                    {
                        callOnFinish();
                        IsRunning = false;
                    }
                }
            }
        }

        #endregion
    }
}
