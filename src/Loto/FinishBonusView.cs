/*
 * Shows a finish bonus as a prize sprite with top and bottom captions. Each property reads and
 * writes its serialized component directly, and Init sets all three.
 */
using UnityEngine;

namespace Loto
{
	public class FinishBonusView : MonoBehaviour
	{
		[SerializeField]
		private SpriteRenderer prizeSprite;
		[SerializeField]
		private TextMesh bottomText; 
		[SerializeField]
		private TextMesh topText;

		public string TopText
		{
			get
			{
				return this.topText.text;
			}
			set
			{
				this.topText.text = value;
			}
		}

		public string BottomText
		{
			get	
			{
				return this.bottomText.text;
			}
			set
			{
				this.bottomText.text = value;
			}
		}
		
		public Sprite Sprite
		{
			get
			{
				return this.prizeSprite.sprite;
			}
			set
			{
				this.prizeSprite.sprite = value;
			}
		}

		public void Init(string topText, string bottomText, Sprite sprite)
        
		{
			this.TopText = topText;
			this.BottomText = bottomText;
			this.Sprite = sprite;
		}
	}
}
