/*
 * Counts down to an end time on Photon's server clock and reports each whole interval that passes.
 * StartTimer takes the server timestamp as its base and pairs it with a Stopwatch, so ServerTime
 * can estimate server time later from elapsed local time. The Timer coroutine polls every
 * PrecisionSeconds. When the next interval boundary passes it raises OnStep and updates the
 * remaining duration; the run ends with OnFinish when the end time arrives, or with OnStop after
 * Stop. Sync and ChangeInterval re-anchor step counting at the current moment, so the next step is
 * a full interval away.
 */
using System;
using System.Diagnostics;
using System.Collections;
using UnityEngine;

namespace Loto
{
    // Continuous countdown timer that synchronizes with all clients in the network.
    // Provides StartTimer() to set the end time for the timer, including how many steps are left.
    // Provides access to the number of steps left in the timer.
    public class NetworkCountdownTimerComponent : MonoBehaviour
    {
        public delegate void OnStartDelegate(int duration);
        public delegate void OnStepDelegate(int step);
        public delegate void OnStopDelegate();
        public delegate void OnFinishDelegate();

        /// <summary>
        /// The Timer coroutine's polling period of 50 ms, so a step or the finish is noticed up to
        /// about one poll after it happens.
        /// </summary>
        public const float PrecisionSeconds = 0.05f;

        protected bool isRunning = false;           // Flag indicating whether the timer is running
        protected int startTime;                    // Start time of the timer in the server time scale (milliseconds)
        protected int interval;                     // Duration of one step (milliseconds)
        protected int duration;                     // Remaining duration of the timer in milliseconds
        protected int currentStep;                  // Number of steps passed since current startTime
        protected int endTime;                      // End time of the timer in the server time scale (milliseconds)

        private float fStep;
        /// <summary>
        /// For example, a server timestamp of 100000 ms with 2 ms elapsed on the stopwatch gives
        /// deltaTime 99998.
        /// </summary>
        private int deltaTime;                      // Start time delta between the server datetimestamp and the Stopwatch timestamp
        private int startStep;                      // Number of steps passed at the time of the last call to StartTimer or Sync
        private Stopwatch startupStopwatch;         // Stopwatch enabling the measurement of timespans from the start of the application

        public event OnStartDelegate OnStarted;  // called when the first step has started in StartTimer
        public event OnStepDelegate OnStep;     // called when a new step has started in Timer
        public event OnStopDelegate OnStop;     // called when StopTimer has been explicitly called
        public event OnFinishDelegate OnFinish;  // called when the total duration of the timer has passed without StopTimer being called

        // Flag indicating whether or not the timer is currently running
        public bool IsRunning { get { return isRunning; } }

        // Number of steps since the last Sync or StartTimer call
        public int Step { get { return startStep + currentStep; } }

        // Duration of one step (milliseconds)
        public int Interval { get { return interval; } }

        // Returns the current server time of day on the client accounting for Stopwatch drift
        private int ServerTime
        {
            // Adds elapsed local time to deltaTime; deltaTime 99998 with 3002 ms elapsed gives
            // 103000. A stopwatch created here is never started, so before StartTimer this returns
            // deltaTime unchanged.
            get
            {
                if (startupStopwatch == null)
                {
                    startupStopwatch = new Stopwatch();
                }

                return (int)startupStopwatch.ElapsedMilliseconds + deltaTime;
            }
        }

        // Start the timer that finishes at endTime (server time). 
        // Interval is the number of milliseconds in between steps. 
        // OnFinish is called when endTime is reached.
        public void StartTimer(int endTime, int interval = 1000)
        {
            // Resets both step counters, so Step starts from 0 for this run.
            isRunning = true;
            currentStep = 0;
            startStep = 0;

            this.endTime = endTime;
            this.interval = interval;

            //Restore initial conditions and begin timing
            startupStopwatch = new Stopwatch();
            // The stopwatch is new, so its elapsed time is near zero and deltaTime comes out
            // almost equal to the server timestamp.
            startupStopwatch.Start();

            // Save the base time  
            startTime = PhotonNetwork.ServerTimestamp;

            // Fix for the variable overflow on Int maximum value. Using MinValue to avoid this overflow.
            if (PhotonNetwork.ServerTimestamp > int.MinValue + startupStopwatch.ElapsedMilliseconds)
            {
                // Subtracting when the timestamp lies within the elapsed milliseconds of
                // int.MinValue would wrap to a large positive value; the else branch keeps the
                // unshifted timestamp instead, which is off by at most the elapsed milliseconds.
                deltaTime = PhotonNetwork.ServerTimestamp - (int)startupStopwatch.ElapsedMilliseconds;
            }
            else
            {
                deltaTime = PhotonNetwork.ServerTimestamp;
            }

            // Calculate distance from end time in milliseconds
            duration = this.endTime - PhotonNetwork.ServerTimestamp;

            // Call countdown start delegate
            if (OnStarted != null)
            {
                // Receives milliseconds, not steps; an endTime of 160000 with the server at 100000
                // gives 60000.
                OnStarted(duration);
            }

            // Start timer, in place of any earlier run
            StopAllCoroutines();
            StartCoroutine(Timer(this.endTime));
        }

        // Synchronizes the countdown to be in a state where the next step is the full interval duration.
        // This function is automatically called when the interval is updated in ChangeInterval().
        public void Sync()
        {
            // Carries the count reached so far into startStep so Step continues from it while
            // currentStep counts again from zero.
            startStep += currentStep;

            if (startupStopwatch == null)
            {
                startupStopwatch = new Stopwatch();
            }
            // Stop followed by Start resumes the elapsed count rather than resetting it; deltaTime
            // is recomputed below from that elapsed value, so ServerTime again equals the current
            // server timestamp and startTime becomes the new base.
            startupStopwatch.Stop();
            startupStopwatch.Start();

            currentStep = 0;

            // Save the base time  
            startTime = PhotonNetwork.ServerTimestamp;

            // Fix for the variable overflow on Int maximum value. Using MinValue to avoid this overflow.
            if (PhotonNetwork.ServerTimestamp > int.MinValue + startupStopwatch.ElapsedMilliseconds)
            {
                deltaTime = PhotonNetwork.ServerTimestamp - (int)startupStopwatch.ElapsedMilliseconds;
            }
            else
            {
                deltaTime = PhotonNetwork.ServerTimestamp;
            }
        }

        // Updates the interval without changing the current duration or changing the timing of steps
        public void ChangeInterval(int interval)
        {
            // Sync runs first, so the new interval measures only from now; switching from 1000 ms
            // to 500 ms makes the next step fire 500 ms later.
            Sync();
            this.interval = interval;
        }

        // Cancel the timer. Calls OnStop
        public void Stop()
        {
            // Only clears the flag; the coroutine sees it at its next poll, leaves the loop and
            // raises OnStop, unless a StartTimer before that poll replaces the run.
            isRunning = false;
        }

        public int GetDurationLeft()
        {
            // Written only by StartTimer and at each step, so between steps it holds the value
            // from the last one.
            return duration;
        }

        public int DurationLeftInSteps()
        {
            // Rounds up, so a partial step counts as a whole one; 2500 ms with a 1000 ms interval
            // gives 3.
            var durationLeft = duration / (float)interval;
            var ceiled = (int)Math.Ceiling(durationLeft);

            return ceiled;
        }

        // Resturns the number of steps since the last Sync or StartTimer call
        protected int GetCurrentStep()
        {
            // Zero division guard
            if (interval == 0)
            {
                // Writes 1 into the interval field itself, so later steps and boundaries use a 1
                // ms interval.
                interval = 1;
            }
            // Integer division floors the result; at 2450 ms past startTime with an interval of
            // 1000, currentStep is 2.
            currentStep = (ServerTime - startTime) / interval;
            UnityEngine.Debug.LogFormat("STEP  {0}", currentStep);
            return startStep + currentStep;
        }

        /// <summary>
        /// Takes endTime as a parameter, so the loop uses the value from the StartTimer call that
        /// started it.
        /// </summary>
        IEnumerator Timer(int endTime)
        {
            // Loop until end time has passed
            while (ServerTime < endTime && isRunning)
            {
                // True once ServerTime passes the next boundary; with startTime 100000, interval
                // 1000 and currentStep 0, the first step fires after 101000. If polling lags
                // several intervals, one OnStep reports the latest count.
                if (ServerTime > startTime + interval * (currentStep + 1))
                {
                    var step = GetCurrentStep();
                    duration = endTime - ServerTime;

                    if (OnStep != null)
                    {
                        OnStep(step);
                    }
                }
                yield return new WaitForSeconds(PrecisionSeconds);
            }

            // Call appropriate delegate functions based on termination condition
            if (isRunning)
            {
                // isRunning still set means the loop ended because endTime passed; a cleared flag
                // means Stop ended it.
                if (OnFinish != null)
                {
                    OnFinish();
                }
            }
            else
            {
                if (OnStop != null)
                {
                    OnStop();
                }
            }

            // Cleared after either ending, so IsRunning reads false after OnFinish too.
            isRunning = false;
            yield break;
        }
    }
}
