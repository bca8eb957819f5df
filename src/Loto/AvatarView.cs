/*
 * Shows one player's avatar picture, name label and state badges that fly to target points when
 * won, with a ray effect for first place. Awake captures the badge start positions and the scene's
 * sprite as the default. Initialization must run before SetState, IsStateSet or Reset, because it
 * allocates the badge flags. Every picture change goes through setSprite.
 */
using UnityEngine;
using System.Collections;
using System;

namespace Loto
{
	public class AvatarView : MonoBehaviour
	{
		[SerializeField]
		private TextMesh nameTextMesh;
		[SerializeField]
		private SpriteRenderer avatarRenderer;
        [SerializeField]
        private Sprite disconnectedAvatar;

		[SerializeField]
        private SpriteRenderer[] states;
		[SerializeField]
		private Transform[] points;
		[SerializeField]
		private Sprite stateSilver;
		[SerializeField]
		private Sprite stateGold;
		[SerializeField]
		private GameObject ray;
		private Sprite defaultAvatar;

		private Vector3[] startingPoints;
		private bool[] isStateSet;


		private void Awake()
		{
			this.startingPoints = new Vector3[this.states.Length];
			for (int i = 0; i < this.startingPoints.Length; i++)
			{
				this.startingPoints[i] = this.states[i].transform.localPosition;
			}

			this.defaultAvatar = this.avatarRenderer.sprite;
		}


		public Sprite DisconnectedAvatar
		{
			get
			{
				return this.disconnectedAvatar;
			}

			set
			{
				// The check uses the old value, before the field changes, so a player shown as
				// disconnected switches to the new sprite at once.
				if (this.avatarRenderer.sprite == this.disconnectedAvatar)
				{
					this.setSprite(value);
				}

				this.disconnectedAvatar = value;
			}
		}

		public Sprite DefaultAvatar
		{
			get
			{
				return this.defaultAvatar;
			}

			set
			{
				// Only a player still showing the old default follows the new one.
				if (this.Avatar == this.defaultAvatar)
				{
					this.Avatar = value;
				}

				this.defaultAvatar = value;
			}
		}

		private Sprite avatar;
        public Sprite Avatar
        {
            get
            {
                return this.avatar;
            }

            set
            {
                this.avatar = value;

                // The avatar is always stored but is drawn only when the disconnected sprite is
                // not showing; ConnectionChanged(true) draws it later.
                if (this.avatarRenderer.sprite != this.disconnectedAvatar)
                {
                    this.setSprite(this.avatar);
                }
            }
        }

		private string fname;
		public string Name
		{
			get
			{
				return this.fname;
			}
			set
			{
				this.fname = value;
				this.nameTextMesh.text = this.getName(this.fname);
			}
		}

		private bool shortenName;
		private string getName(string name)
		{
			// Keeps the first space-separated word, and a word over 10 characters is cut to 9 plus
			// two dots, so "Abcdefghijk" becomes "Abcdefghi..". A null name throws only on this
			// path.
			if (this.shortenName)
			{
				name = name.Split(' ')[0];
				if (name.Length > 10)
				{
					name = name.Substring(0, 9);
					name += "..";
				}
			}

			return name;
		}

		public void Initialization(string name, Sprite avatar, bool shortenName = false)
		{
			this.shortenName = shortenName;
			this.isStateSet = new bool[this.states.Length];
			this.avatar = avatar ?? this.defaultAvatar;

            this.setSprite(this.avatar);

			this.Name = name;
			this.OnEndMoveRay();
		}

        private void setSprite(Sprite sprite)
        {
            if (this.avatarRenderer.sprite == sprite || sprite == null)
            {
                return;
            }

            // Renderer bounds are the world size of the current sprite, so this ratio keeps that
            // size: a 2-unit picture replaced by a 4-unit sprite gets scale 0.5. It must run
            // before the sprite is swapped.
            this.avatarRenderer.transform.localScale = new Vector3(
                this.avatarRenderer.bounds.size.x / sprite.bounds.size.x,
                this.avatarRenderer.bounds.size.y / sprite.bounds.size.y,
                1);
            this.avatarRenderer.sprite = sprite;
        }

        public void ConnectionChanged(bool connected)
        {
            this.setSprite(connected ? this.avatar : this.disconnectedAvatar);
        }


		public void Reset()
		{
			for (int i = 0; i < this.states.Length; i++)
			{
				this.states[i].transform.localPosition = this.startingPoints[i];
				this.isStateSet[i] = false;
			}
		}


		public void SetState(int index, bool isFirst)
		{
            // A badge is won only once, until Reset clears its flag.
            if (this.IsStateSet(index))
            {
                return;
            }

			if (SoundManager<GameSoundPackage>.Sounds != null)
			{
				SoundManager<GameSoundPackage>.PlaySound(SoundManager<GameSoundPackage>.Sounds.SmallVictory);
			}

			this.isStateSet[index] = true;
			this.states[index].sprite = isFirst ? this.stateGold : this.stateSilver;
			this.MoveState(index, isFirst);
		}

		public bool IsStateSet(int index)
		{
			return this.isStateSet[index];
		}

		private void MoveState(int index, bool isRay)
		{
			// Only first place (isRay) also plays the ray.
			Hashtable ht = iTween.Hash("position", this.points[index], "time", 0.5f, "easetype", iTween.EaseType.easeOutExpo);
			iTween.MoveTo(this.states[index].gameObject, ht);
			if (!isRay)
			{
				return;
			}

			this.MoveRay(index);
		}


		private void MoveRay(int index)
		{
			this.ray.transform.position = this.points[index].position;
			this.ray.transform.localScale = Vector2.zero;
			this.ray.SetActive(true);
			// RotateBy counts whole turns, so the ray spins once over 2 s while it grows.
			// OnScaleIn and then OnEndMoveRay run as iTween oncomplete messages found by name, so
			// renaming them breaks the chain.
			Hashtable ht = iTween.Hash("z", 1f, "time", 2f, "easetype", iTween.EaseType.easeOutExpo);
			iTween.RotateBy(this.ray, ht);

			Hashtable ht2 = iTween.Hash("scale", new Vector3(2.5f, 2.5f, 1), "time", 1f, "oncomplete", "OnScaleIn", "oncompletetarget", this.gameObject, "easetype", iTween.EaseType.easeOutBack);
			iTween.ScaleTo(this.ray, ht2);
		}


		private void OnScaleIn()
		{
			Hashtable ht = iTween.Hash("scale", new Vector3(0, 0, 1), "time", 1f, "oncomplete", "OnEndMoveRay", "oncompletetarget", this.gameObject, "easetype", iTween.EaseType.easeInExpo);
			iTween.ScaleTo(this.ray, ht);
		}

		private void OnEndMoveRay()
		{
			this.ray.SetActive(false);
		}

		public void SwitchMode(bool horizontal)
		{
			if (horizontal)
			{
				// Turns the badges' shared parent -90 degrees about z for landscape.
				this.states[0].transform.parent.transform.localRotation = Quaternion.FromToRotation(new Vector3(1, 0), new Vector3(0, -1));
			}
			else
			{
				this.states[0].transform.parent.transform.localRotation = Quaternion.identity;
			}

			if (this.isStateSet == null)
			{
				return;
			}

			Vector3 pos = Vector3.zero;
			for (int i = 0; i < this.states.Length; i++)
			{
				if (this.isStateSet[i])
				{
					// Won badges drop any running tween and jump to their points; the ray follows
					// the highest-index won point.
					iTween.Stop(this.states[i].gameObject);
					this.states[i].transform.position = this.points[i].position;
					pos = this.points[i].position;
				}
			}

			if (this.ray.activeInHierarchy)
			{
				this.ray.transform.position = pos;
			}
		}
	}
}
