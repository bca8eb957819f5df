/*
 * Manages one tab's stack of frames: a history of frame indices decides which frame is current and
 * which way frames slide between the up, center and down points. GoToFrame pushes a frame and
 * animates from the previous one, GoBack pops and animates back, and each frame's back button
 * leads into GoBack. When there is nothing left to go back to, the tab raises an event so its
 * owner can leave the group.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace Loto
{
	public class TabFrameView : MonoBehaviour {
		public event Action<TabFrameView> OnEnteredFrame;
		public event Action OnGoBackFromThisGroup;

		public FrameView[] Frames;
		
		public Transform UpPoint, CenterPoint, DownPoint;

		public int CurrentFrameIndex {
			get {
				return history.Count > 0 ? history.Peek() : -1;
			}
		}

		public FrameView CurrentFrame {
			get {
				return history.Count > 0 ? Frames[history.Peek()] : null;
			}
		}

		public int TabIndex = 0;

		/// <summary>
		/// The top entry is the current frame; when empty, CurrentFrameIndex is -1 and CurrentFrame
		/// is null.
		/// </summary>
		private Stack<int> history = new Stack<int>();

		protected virtual void Init() {
			for(int i = 0; i < Frames.Length; ++i) {
				Frames[i].BackButtonPressed += backButtonPressed;
			}
		}

		private void Awake() {
			Init();
		}

		/// <summary>
		/// Initializes this tab instance.
		/// </summary>
		/// <param name="index">Index.</param>
		/// <param name="upPoint">Up point.</param>
		/// <param name="centerPoint">Center point.</param>
		/// <param name="downPoint">Down point.</param>
		/// <param name="startPosition">Start position.</param>
		public void InitTab(int index, Transform upPoint, Transform centerPoint, Transform downPoint, Vector3 startPosition) {
			TabIndex = index;
			UpPoint = upPoint;
			CenterPoint = centerPoint;
			DownPoint = downPoint;

			for(int i = 0; i < Frames.Length; ++i) {
				Frames[i].transform.position = startPosition;
				Frames[i].TabIndex = index;
				Frames[i].Index = i;
			}
		}

		/// <summary>
		/// Out-of-range indices are ignored. With clearHistory set, no animation runs and the frame
		/// becomes the only entry; the same frame can also be pushed again.
		/// </summary>
		public void GoToFrame(int frame = 0, bool clearHistory = false, bool CallCallback = true) {
			if(frame < 0 || frame >= Frames.Length) {
				return;
			} 

			if(clearHistory) {
				history.Clear();
			} else {
				if(history.Count > 0) {
					int prev = history.Peek();
					animateTransition(prev, frame);
				}
			}

			history.Push(frame);

			if(CallCallback) {
				OnEnteredFrame.SafeInvoke(this);
			}
		}

		private void animateTransition(int start, int end) {
			Transform farPoint, altFarPoint;
			
					// Moving to a higher index slides the old frame up and brings the new one in
					// from below, as from 0 to 2; a lower or equal index does the reverse.
					if (start < end) {
				farPoint = UpPoint;
				altFarPoint = DownPoint;
					} else {
				farPoint = DownPoint;
				altFarPoint = UpPoint;
			}
			Frames[start].Move(CenterPoint, farPoint);
			Frames[end].Move(altFarPoint, CenterPoint);
		}

		/// <summary>
		/// Clears the history only; no frame is moved.
		/// </summary>
		public void Hide() {
			if (history.Count > 0) {
				history.Clear();
			}
		}

		public void GoBack() {
			// The last remaining entry is never popped; instead OnGoBackFromThisGroup is raised
			// and the history stays as it is.
			if (history.Count > 1) {
				int Current = history.Pop();
				animateTransition(Current, history.Peek());
				OnEnteredFrame.SafeInvoke(this);
			} else {
				OnGoBackFromThisGroup.SafeInvoke();
			}
		}

		private void backButtonPressed() {
			SoundManager.PlaySound(SoundManager.GetSoundPackage().MenuButton);
			GoBack();
		}
	}
}
