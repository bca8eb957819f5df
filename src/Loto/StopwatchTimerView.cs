/*
 * Step timer that measures real time with a System.Diagnostics.Stopwatch, independent of
 * Time.timeScale, and polls it from a coroutine. Play starts the stopwatch and the coroutine. Each
 * poll moves CurrentStep up to match the elapsed milliseconds and raises OnStep once for however
 * many steps passed. The loop ends with OnFinish when the steps run out, or with OnStop when
 * running was cleared by Pause or Stop.
 */
using UnityEngine;
using System.Collections;

namespace Loto
{
    public class StopwatchTimerView : MonoBehaviour, ITimer
    {
        /// <summary>
        /// Polling interval, so a step can be reported up to about this long after it passes.
        /// </summary>
        public const float PrecisionSeconds = 1.0f / 20; // 0.05

        /// <summary>
        /// Creates the stopwatch on first access, so any method can use it without separate setup.
        /// </summary>
        System.Diagnostics.Stopwatch safeStopwatch
        {
            get
            {
                if (stopwatch == null)
                    stopwatch = new System.Diagnostics.Stopwatch();
                return stopwatch;
            }
        }



        System.Diagnostics.Stopwatch stopwatch;
        Coroutine timerRoutine;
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

        /// <summary>
        /// Stopwatch.Reset also stops measurement. IsRunning is left unchanged.
        /// </summary>
        public void Reset()
        {
            CurrentStep = 0;
            safeStopwatch.Reset();
        }

        public void Reset(float stepDuration, int steps)
        {
            StepDuration = stepDuration;
            Steps = steps;
            Reset();
        }

        /// <summary>
        /// Restarts measurement from zero but neither sets IsRunning nor starts the polling
        /// coroutine; Play does both.
        /// </summary>
        public void Restart()
        {
            CurrentStep = 0;
            safeStopwatch.Reset();
            safeStopwatch.Start();
        }

        public void Restart(float stepDuration, int steps)
        {
            StepDuration = stepDuration;
            Steps = steps;
            Restart();
        }

        public void Resume()
        {
            Play();
        }

        /// <summary>
        /// Stops the previous polling coroutine while still running, so two loops are not started
        /// from here. OnStarted receives the remaining milliseconds; for example, StepDuration 1.5
        /// with 10 steps and 4 done gives 1500 × 6 = 9000.
        /// </summary>
        public void Play()
        {
            if (IsRunning && timerRoutine != null)
                StopCoroutine(timerRoutine);
            callOnStarted((int)((StepDuration * 1000) * (Steps - CurrentStep)));
            IsRunning = true;
            safeStopwatch.Start();
            timerRoutine = StartCoroutine(Timer());
        }

        public void Play(float stepDuration, int steps)
        {
            StepDuration = stepDuration;
            Steps = steps;
            Play();
        }

        /// <summary>
        /// Stopping the stopwatch keeps its elapsed time, so a later Play continues from the same
        /// point.
        /// </summary>
        public void Pause()
        {
            IsRunning = false;
            safeStopwatch.Stop();
        }

        public void Stop()
        {
            Pause();
            Reset();
        }

        /// <summary>
        /// Advances CurrentStep once for each whole StepDuration the stopwatch has passed. For
        /// example, with StepDuration 1 and 2500 ms elapsed, CurrentStep goes from 0 to 2, because
        /// 2500 &gt; 1000 and 2500 &gt; 2000 but not 2500 &gt; 3000. Returns whether any step
        /// advanced.
        /// </summary>
        public bool SyncStep()
        {
            if (IsRunning)
            {
                bool called = false;
                while (safeStopwatch.ElapsedMilliseconds > (StepDuration * 1000) * (CurrentStep + 1))
                {
                    called = true;
                    CurrentStep++;
                }
                return called;
            }
            return false;
        }
        /// <summary>
        /// OnStep receives only the latest step number, so several steps passing within one poll
        /// produce a single event.
        /// </summary>
        IEnumerator Timer()
        {
            while (CurrentStep < Steps && IsRunning)
            {
                bool call = SyncStep();
                if (call)
                    callOnStep(CurrentStep);
                yield return new WaitForSeconds(PrecisionSeconds);
            }
            // If IsRunning is still true, the steps ran out and OnFinish is raised; if Pause or
            // Stop cleared it, OnStop is raised.
            if (IsRunning)
                callOnFinish();
            else
                callOnStop();
            IsRunning = false;
        }

        #endregion
    }
}
