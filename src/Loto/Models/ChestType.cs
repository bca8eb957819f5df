/*
 * Reward chest tiers; None is -1, so Bronze, Silver and Gold take 0, 1 and 2.
 */
namespace Loto.Models
{
	public enum ChestType
	{
		None = -1,
		Bronze,
		Silver,
		Gold,
	}
}
