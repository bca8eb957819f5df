/*
 * Frame that exposes its collections view and chests view to other code.
 */
using UnityEngine;

namespace Loto
{
	public class CollectionsFrameView : FrameView
	{
		public CollectionsView Collections;
		public ChestsView Chests;
	}
}
