/*
 * A menu state with no behavior of its own: it only shows its frame and names itself "RulesState".
 */
namespace Loto
{
    public class RulesState : MenuState<FrameView>
    {
        public RulesState(FrameView frame)
        {
            SpecialFrame = frame;
        }

        public static string StateName
        {
            get { return "RulesState"; }
        }

        public override string Name
        {
            get { return StateName; }
        }
    }
}
