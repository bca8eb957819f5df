/*
 * Handler for a timer's step event, given the current step number.
 */
namespace Loto
{
	public delegate void OnTimerStepDelegate( int step );
}
