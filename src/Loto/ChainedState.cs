/*
 * Base for states that expose the name of a preceding state.
 */
namespace Loto
{
    public abstract class ChainedState : State
    {
        public abstract string GetPreviousState { get; }
    }
}
