/*
 * Holds scene references to the booster buttons, the ticket purchase button and its price, and the
 * auto-check info; it has no behaviour.
 */
using UnityEngine;

namespace Loto
{
	public class BoosterPanel : MonoBehaviour
	{
		public BoosterButton HighlightBonus;
        public BoosterButton CheckMissedBonus;
		public BoosterButton AutoCheckOneBonus;
		public BoosterButton AutoCheckFiveBonus;
        public ButtonView BuyTicketButton;
        public TextMesh BuyTicketPriceText;
		
		public AutoCheckInfoView AutoCheckInfo;
	}
}
