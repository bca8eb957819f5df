/*
 * Declares a step-based timer that callers control with play, pause, stop and reset calls and
 * observe through four events.
 */
namespace Loto
{
    /*
     * Timer interface
     */
    public interface ITimer {
        // Events
        event OnTimerStartDelegate OnStarted;
        /// <summary>
        /// Step handlers get the step number, while start handlers get a whole-number duration.
        /// </summary>
        event OnTimerStepDelegate OnStep;
        event OnTimerStopDelegate OnStop;
        event OnTimerFinishDelegate OnFinish;
        // Properties
        bool IsRunning { get; }
		float StepDuration { get; }
		int CurrentStep { get; }
        // Methods
        void Play();
		void Play(float stepDuration, int steps);
        void Resume();
        void Stop();
		void Restart();
		void Restart( float stepDuration, int steps );
        void Reset();
		void Reset( float stepDuration, int steps );
        void Pause();
        bool SyncStep();
    }
}
