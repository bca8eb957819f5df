/*
 * A card for one theme. It shows the theme's art, bet and player count, lets the player pick
 * single or multiplayer with two tab buttons, and on Play raises the matching event with the theme
 * number. Initialization wires the three buttons, gives them all the same scroll limit and starts
 * with the panels hidden. ShowPanels and HidePanels toggle the panel and whether PlayButton is
 * enabled.
 */
using UnityEngine;

namespace Loto
{
    public class ThemeFrameView : MonoBehaviour
    {
        public NonScrollableButtonView PlayButton;

        public TextMesh BetText;
        public TextMesh PlayersText;
        public SpriteRenderer ArtRenderer;

        [SerializeField]
        private NonScrollableButtonView singleplayerButton;
        [SerializeField]
        private NonScrollableButtonView multiplayerButton;

        [SerializeField]
        private GameObject singleTab;
        [SerializeField]
        private GameObject multiTab;
        public GameObject Panel;

        /// <summary>
        /// Copied into each button's MaxScrollDistance during Initialization, so a later change
        /// only takes effect on the next Initialization.
        /// </summary>
        public float MaxScrollDist = 1;

        public int ThemeNumber;

        public event System.Action<int> OnSinglePlayerPressed;
        public event System.Action<int> OnMultiPlayerPressed;

        private bool isSingle;
        public bool IsSingle
        {
            get
            {
                return isSingle;
            }
            set
            {
                // Only the setter keeps the two tab objects in step with the mode; writing the
                // field alone does not.
                isSingle = value;

                singleTab.SetActive(value);
                multiTab.SetActive(!value);
            }
        }

        public void Initialization(Sprite art, int themeNumber)
        {
            HidePanels();

            PlayButton.Initialization(playCallback);

            ThemeNumber = themeNumber;

            ArtRenderer.sprite = art;
            // Resets the art's local x and y to 0 and keeps its depth.
            ArtRenderer.transform.localPosition = new Vector3(0, 0, ArtRenderer.transform.localPosition.z);

            singleplayerButton.Initialization(changeToSingle);
            multiplayerButton.Initialization(changeToMulti);

            singleplayerButton.MaxScrollDistance = MaxScrollDist;
            multiplayerButton.MaxScrollDistance = MaxScrollDist;
            PlayButton.MaxScrollDistance = MaxScrollDist;

            // Re-assigns the current mode through the setter so the tab objects match it; on a
            // first call the field is false, so the multiplayer tab shows.
            IsSingle = isSingle;
        }

        private void changeToSingle()
        {
            SoundManager.PlaySound(SoundManager.GetSoundPackage().MenuButton);
            IsSingle = true; 
        }

        private void changeToMulti()
        {
            SoundManager.PlaySound(SoundManager.GetSoundPackage().MenuButton);
            IsSingle = false; 
        }

        private void playCallback()
        {
            SoundManager.PlaySound(SoundManager.GetSoundPackage().MenuButton);
            // The mode at the moment of the press picks the event, and both events carry
            // ThemeNumber.
            if (isSingle)
            {
                singlePlayerCallback();
            }
            else
            {
                multiPlayerCallback();
            }
        }

        private void singlePlayerCallback()
        {
            OnSinglePlayerPressed.SafeInvoke(ThemeNumber);
        }

        private void multiPlayerCallback()
        {
            OnMultiPlayerPressed.SafeInvoke(ThemeNumber);
        }

        public void SetBet(int bet)
        {
            BetText.text = bet.ToString();
        }

        public void SetPlayers(int players)
        {
            PlayersText.text = players.ToString();
        }

        public void HidePanels()
        {
            PlayButton.enabled = false;
            Panel.SetActive(false);
        }

        public void ShowPanels()
        {
            // The panel is activated before the play button is re-enabled, the reverse of
            // HidePanels.
            Panel.SetActive(true);
            PlayButton.enabled = true;
        }
    }
}
