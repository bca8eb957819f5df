/*
 * Game menu that adds a text mesh for a disconnect message.
 */
using UnityEngine;

namespace Loto
{
	public class DisconnectGameMenuView : GameMenuView
	{
		public TextMesh MessageTextMesh;
	}
}
