/*
 * Shows one collection entry. A collected item appears in full colour with a glow and a count.
 * Otherwise it shows as a silhouette with no count. An optional ButtonViewInt on the same object
 * receives the callback and data.
 */
using UnityEngine;
using System;

namespace Loto
{
	public class CollectionItem : MonoBehaviour
	{
		public SpriteRenderer ItemRenderer;
		public SpriteRenderer GlowRenderer;
		public Material NormalMaterial;
		public Material SilhouetteMaterial;
		public TextMesh CounterMesh;

		/// <summary>
		/// Holds the sorting order read on the first Initialize. Repeat calls start from it, so the
		/// +1 below never stacks.
		/// </summary>
		private int? sorting;

		public void Initialize(Sprite sprite, bool complete, int number = 1, Action<int> callback = null, int data = 0)
		{
			if (!sorting.HasValue)
				sorting = ItemRenderer.sortingOrder;
			var button = GetComponent<ButtonViewInt>();
			if (button != null)
				button.Initialization(callback, data);
			ItemRenderer.sprite = sprite;
			GlowRenderer.enabled = complete;
			ItemRenderer.material = complete ? NormalMaterial : SilhouetteMaterial;
			ItemRenderer.sortingOrder = sorting.Value;
			if (complete)
			{
				CounterMesh.gameObject.SetActive (true);
				CounterMesh.text = number.ToString ();
				// Collected items draw one step above the base order.
				ItemRenderer.sortingOrder = sorting.Value + 1;
			}
			else
				CounterMesh.gameObject.SetActive (false);

		}
		private void Start()
		{

		}
		private void Update()
		{

		}
	}
}
