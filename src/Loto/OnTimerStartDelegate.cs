/*
 * Handler for a timer's start event, given the duration as an integer.
 */
namespace Loto
{
	public delegate void OnTimerStartDelegate( int duration );
}
