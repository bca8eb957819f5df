/*
 * Handler for a timer's stop event, called with no arguments.
 */
namespace Loto
{
	public delegate void OnTimerStopDelegate();
}
