/*
 * Lays out child items in a vertical list or in wrapping rows inside rect, and splits the content
 * into pages one viewport tall. The user can drag it, and on release it snaps to the next or
 * previous page. addItem places each item and updates the page offsets, while Update drives
 * dragging and the eased snap. scrolled accumulates every move of the container so that actualRect
 * and Initialization can recover the unscrolled position.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Loto {
	public class ScrollView : MonoBehaviour {

		public float MinDistanceToScroll;
		[SerializeField]
		private List<ScrollableComponent> items;
		private	Vector3 targetPosition;
		private Vector3 positionDiff;
		private Vector3 mousePosition;
		private int maxScreens;
		private int currentScreenNum;
		private bool moving;
		private bool performLerp;
		private float startingPosition;
		private Vector3 scrolled;
		public float ItemsGap;
		/// <summary>
		/// Offset of each page's top from the first item's top, one entry per page; the last page
		/// is set so it ends at the content bottom.
		/// </summary>
		private float[] positions;
		public bool CenterOnly = true;
		private bool inited = false;

		[SerializeField]
		public Rect rect;

		public bool AlignLeft;

		private int lastInd;
		private float columnWidth;
		private int columnStart;



		void Awake() {
			if (!inited) {
				Initialization();
			}
		}

		// Use this for initialization
		public void Initialization () {
			// Undoes all scrolling before relaying out the items, so positions are computed for
			// the unscrolled container.
			transform.position -= scrolled;
			scrolled = Vector3.zero;
			inited = true;
			moving = false;
			maxScreens = 0;
			currentScreenNum = 1;
			lastInd = -1;
			for (int i = 0; i < items.Count; i++) {
				addItem(items[i], i);
			}
		}

		public void AddItem(ScrollableComponent item) {
			items.Add(item);
			addItem(item, items.Count-1);
		}

		public void Clear() {
			items.Clear();
			Initialization();
		}

		private void addItem(ScrollableComponent item, int i) {
			item.transform.SetParent(transform, false);

			// The left-aligned x puts the item's left edge at rect.xMin; in every other case the
			// item is centred in rect.
			float x = AlignLeft && !CenterOnly ? rect.xMin + item.bounds.extents.x : rect.xMin + rect.width * .5f;
			
			if (i == 0) {
				// The first item is placed in world space with its top edge at the top of rect,
				// and it starts the first row.
				item.transform.position = new Vector3(transform.position.x + x, transform.position.y + rect.position.y + rect.size.y - item.bounds.extents.y);
				columnWidth = item.bounds.size.x;
				columnStart = i;
			} else { 
				if (CenterOnly) {
					item.transform.localPosition = new Vector3(x, 
						-items[i-1].bounds.extents.y + items[i-1].transform.localPosition.y - ItemsGap - item.bounds.extents.y);
				} else if (columnWidth + item.bounds.size.x + ItemsGap * (i - columnStart + 1) > rect.width) {
					x = items[columnStart].transform.localPosition.x - items[columnStart].bounds.extents.x + item.bounds.extents.x;
					item.transform.localPosition = new Vector3(x, 
						-items[i-1].bounds.extents.y + items[i-1].transform.localPosition.y - ItemsGap - item.bounds.extents.y);
					columnStart = i;
					columnWidth = item.bounds.size.x;
				} else {
					columnWidth += item.bounds.size.x;
					// Otherwise the whole row is laid out again from the left: the first item
					// starts at rect.xMin plus ItemsGap, each next one ItemsGap after the
					// previous, all at the row start's height.
					int length = i - columnStart + 1;
					items[columnStart].transform.localPosition = new Vector3(ItemsGap + rect.xMin + items[columnStart].bounds.extents.x, 
						items[columnStart].transform.localPosition.y);
					for (int j = 1; j < length; j++) {
						items[columnStart + j].transform.localPosition = new Vector3(items[columnStart + j - 1].transform.localPosition.x + 
							items[columnStart + j - 1].bounds.extents.x + ItemsGap + items[columnStart + j].bounds.extents.x,
				 			items[columnStart].transform.localPosition.y);
					}
				}

			}
			lastInd = i;
			float lastHeight = boundHeight();
			// Content taller than the pages so far adds one page, and earlier pages start
			// rect.height apart; e.g. rect.height 5 and content 12 give offsets 0, 5 and 7.
			if (lastHeight > rect.height * maxScreens) {
				maxScreens++;
				positions = new float[maxScreens];
				for (int j = 0; j < maxScreens - 1; j++) {
					positions[j] = rect.height * j;
				}
			}
			positions[maxScreens-1] = lastHeight - rect.height;
		}

		private float boundHeight() {
			if (items.Count == 0) {
				return 0f;
			}
			return -getLastPosition().y + getFirstPosition().y;
		}

		// Update is called once per frame
		void Update () {
			if (maxScreens <= 1) {
				return;
			}
			if (Input.GetMouseButtonDown(0)) {
				mousePosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
				// Drags start only inside the unscrolled viewport; positionDiff keeps the grab
				// offset so the content does not jump to the pointer.
				if (!actualRect().Contains(mousePosition)) {
					return;
				}
				targetPosition = transform.position;
				positionDiff = mousePosition - transform.position;
				moving = true;
				startingPosition = mousePosition.y;
			} else if (Input.GetMouseButtonUp(0)) {
				if (moving) {
					performLerp = true;
					setEndPosition();
				}
				moving = false;
			}
			if (moving && GetTouchState()) {
				targetPosition.y = Camera.main.ScreenToWorldPoint(Input.mousePosition).y - positionDiff.y;
				float min = getPositionY(1);
				if (targetPosition.y < min) {
					// Past the first or last page an overshoot d is reduced to 0.5 * sqrt(d) to
					// give resistance; e.g. 4 units beyond becomes 1.
					targetPosition.y = min - 0.5f * Mathf.Sqrt(-targetPosition.y + min);
				}
				float max = getPositionY(maxScreens);
				if (targetPosition.y > max) {
					targetPosition.y = max + 0.5f * Mathf.Sqrt(targetPosition.y - max);
				}
				scrolled += targetPosition - transform.position;
				transform.position = targetPosition;
			} else if (performLerp) {
				performLerpToTargetPosition();
			}
		}

		private void setEndPosition() {
			// If the pointer ends more than MinDistanceToScroll above the press, the view moves to
			// the next page; if it ends that far below, it moves to the previous page. Pages stay
			// within 1..maxScreens, and shorter drags return to the current page.
			if (startingPosition - Camera.main.ScreenToWorldPoint(Input.mousePosition).y < -MinDistanceToScroll) {
				if (currentScreenNum < maxScreens) {
					currentScreenNum++;
				}
			} else if (startingPosition - Camera.main.ScreenToWorldPoint(Input.mousePosition).y > MinDistanceToScroll) {
				if (currentScreenNum > 1) {
					currentScreenNum--;
				}
			}
			targetPosition = transform.position;
			targetPosition.y = getPositionY(currentScreenNum);
		}

		private float getPositionY(int position) {
			// Container y that brings page n's offset to the top of the viewport; n is 1-based.
			return actualRect().yMax - getFirstPosition().y + positions[position - 1]; 
		}

		private Vector3 getFirstPosition() {
			if (items.Count > 0) {
				return items[0].transform.localPosition + items[0].bounds.extents;
			}
			return Vector3.zero;
		}

		private Vector3 getLastPosition() {
			if (items.Count > 0 && lastInd > -1) {
				return items[lastInd].transform.localPosition - items[lastInd].bounds.extents;
			}
			return Vector3.zero;
		}

		private void performLerpToTargetPosition() {
			positionDiff = transform.position;
			// Covers 10% of the remaining distance each frame and snaps exactly within 0.05,
			// keeping scrolled in step.
			positionDiff.y = Mathf.Lerp(transform.position.y, targetPosition.y, .1f);
			scrolled += positionDiff - transform.position;
			transform.position = positionDiff;
			if (Mathf.Abs(transform.position.y - targetPosition.y) < 0.05f) {
				performLerp = false;
				scrolled += targetPosition - transform.position;
				transform.position = targetPosition;
			}
		}

		private bool GetTouchState() {
			if (Input.touchCount > 0 && Input.touchCount < 2) {
				Touch touch = Input.GetTouch(0);
				if (touch.phase == TouchPhase.Began) {
					return true;
				} else if (touch.phase == TouchPhase.Moved) {
					return true;
				} else if (touch.phase == TouchPhase.Stationary) {
					return true;
				} else if (touch.phase == TouchPhase.Ended) {
					return false;
				} else if (touch.phase == TouchPhase.Canceled) {
					return false;
				}
			}
			return false;
		}

		private Rect actualRect() {
			return new Rect(gameObject.transform.position - scrolled + (Vector3) rect.position, rect.size);
		} 	
	}

	/// <summary>
	/// Scroll item whose transform and bounds come from the assigned GameObject and Renderer, which
	/// may be objects other than this component's own.
	/// </summary>
	public class ScrollableComponent : MonoBehaviour {
		public GameObject GameObject;
		public Renderer Renderer;

		public new Transform transform {
			get {
				return GameObject.transform;
			}
		}

		public Bounds bounds {
			get {
				return Renderer.bounds;
			}
		}
	}
}
