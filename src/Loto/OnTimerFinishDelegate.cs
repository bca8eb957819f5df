/*
 * Handler signature for a timer's finish event; it takes no arguments.
 */
namespace Loto
{
	public delegate void OnTimerFinishDelegate();
}
