/*
 * Builds a ticket grid from one template cell on the first Init and reuses those cells after that.
 * positions marks each grid slot as numbered (1) or blank (0), and values lists the numbers of the
 * marked slots in order. Cells holds only the numbered cells, while allCells holds every slot.
 * Every press is forwarded with the ticket's Index. ChangeEars switches between a full layout with
 * themed sprites and a narrower, enlarged one.
 */
using UnityEngine;


namespace Loto 
{
	public class TicketView : MonoBehaviour
	{
		public delegate void OnCellPressedDelegate(TicketCellView cell, int ticketNum);

		public event OnCellPressedDelegate OnCellPressed;

		[SerializeField]
		private TicketCellView firstCell;
		[SerializeField]
		private Transform lastCellPlace;
		[SerializeField]
		private SpriteRenderer[] themeSpriteRenderers;
		[SerializeField]
		private GameObject earsGameObject;
		[SerializeField]
		private Renderer backgroundGameObject;
		[SerializeField]
		private float fullScale;
		[SerializeField]
		private float shortScale;

		/// <summary>
		/// Holds numbered cells only, indexed like values. AnimateChecks works on these indices.
		/// </summary>
		[SerializeField, HideInInspector]
		public TicketCellView[] Cells;

		/// <summary>
		/// Holds every grid slot, blanks included, in row-major order.
		/// </summary>
		[SerializeField, HideInInspector]
		private TicketCellView[] allCells;

		[SerializeField]
		private Sprite[] themeSprites;
		[SerializeField, HideInInspector]
		private bool inited;

		public int Index;

		/// <summary>
		/// Holds one random theme sprite index per renderer, picked once and reused by every later
		/// ChangeEars.
		/// </summary>
		private int[] randSprites;

		public bool ShowingEars
		{
			get { return this.earsGameObject.activeSelf; }
			set { this.ChangeEars(value); }
		}
		public Renderer Renderer { get { return this.backgroundGameObject; } }


		public void Init(int[] values, int[] positions, int index, bool showEars = true, int rows = 3)
		{
			// Once built, only a positions array of the same length is applied. Any other length
			// changes nothing.
			if (inited)
			{
				if (allCells != null && allCells.Length == positions.Length)
					Reinit(values, positions, index, showEars);
				return;
			}
			Index = index;

			var counter = 0;
			this.Cells = new TicketCellView[values.Length];
			this.allCells = new TicketCellView[positions.Length];
			// The grid is rows high and positions.Length / rows wide, with cells spaced evenly
			// from firstCell to lastCellPlace. With 27 positions and 3 rows there are 9 columns,
			// and xStep is one eighth of the span.
			var cols = positions.Length / rows;
			var xStart = this.firstCell.transform.localPosition.x;
			var yStart = this.firstCell.transform.localPosition.y;
			var xStep = (this.lastCellPlace.localPosition.x - xStart) / (cols - 1);
			var yStep = (this.lastCellPlace.localPosition.y - yStart) / (rows - 1);

			// firstCell takes values[0] only if slot 0 is numbered.
			this.firstCell.InitNumber(0, positions[0] == 0 ? -1 : values[counter++]);
			this.firstCell.OnCellPressed += this.onCellPressed;
			this.allCells[0] = this.firstCell;
			if (positions[0] == 1)
				Cells[0] = this.firstCell;

			for (int i = 1; i < positions.Length; i++)
			{
				var clone = GameObject.Instantiate(this.firstCell, this.firstCell.transform.parent);
				clone.name = string.Format("cell_{0}", i);
				this.allCells[i] = clone;
				// The index passed is the count of numbered slots before this one.
				clone.InitNumber(counter, positions[i] == 0 ? -1 : values[counter]);
				// i % cols is the column and i / cols the row, so with 9 columns slot 10 sits at
				// column 1, row 1.
				clone.transform.localPosition = new Vector3(
					xStart + xStep * (i % cols),
					yStart + yStep * (i / cols));
				clone.OnCellPressed += onCellPressed;

				if (positions[i] == 1)
					Cells[counter++] = clone;
			}

			this.lastCellPlace.gameObject.SetActive(false);

			inited = true;

			ChangeEars(showEars);
		}

		public void Reinit(int[] values, int[] positions, int index, bool showEars = true)
		{
			Index = index;

			var counter = 0;
			for (int i = 0; i < positions.Length; i++)
			{
				allCells[i].InitNumber(counter, positions[i] == 0 ? -1 : values[counter]);
				// Removing before adding keeps exactly one subscription per cell across repeated
				// Reinit calls.
				allCells[i].OnCellPressed -= this.onCellPressed;
				allCells[i].OnCellPressed += this.onCellPressed;
				if (positions[i] == 1)
					Cells[counter++] = allCells[i];
			}

			this.lastCellPlace.gameObject.SetActive(false);

			ChangeEars(showEars);
		}

		public void ChangeEars(bool show)
		{
			if (show)
			{
				this.gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
				this.backgroundGameObject.transform.localScale = new Vector3(this.fullScale, this.backgroundGameObject.transform.localScale.y, this.backgroundGameObject.transform.localScale.z);
				this.earsGameObject.SetActive(true);

				if (randSprites == null)
				{
					randSprites = new int[themeSpriteRenderers.Length];
					for (int i = 0; i < themeSpriteRenderers.Length; i++)
						randSprites[i] = Random.Range(0, themeSprites.Length);
				}
				for (int i = 0; i < themeSpriteRenderers.Length; i++)
					themeSpriteRenderers[i].sprite = themeSprites[randSprites[i]];
			}
			else
			{
				// Without ears the ticket is scaled up to 1.12 and the background narrowed to
				// shortScale.
				this.gameObject.transform.localScale = new Vector3(1.12f, 1.12f, 1f);
				this.backgroundGameObject.transform.localScale = new Vector3(this.shortScale, this.backgroundGameObject.transform.localScale.y, this.backgroundGameObject.transform.localScale.z);
				this.earsGameObject.SetActive(false);
			}
		}

		/// <summary>
		/// fromIndex is inclusive and toIndex exclusive, both indices into Cells.
		/// </summary>
		public void AnimateChecks( int fromIndex, int toIndex ){
			for (int i = fromIndex; i < toIndex; i++) {
				Cells [i].AnimateCheck ();
			}
		}

		private void onCellPressed(TicketCellView cell)
		{
			if (this.OnCellPressed != null)
				this.OnCellPressed(cell, this.Index);
		}

		private void Awake() 
		{
		}
	}
}
