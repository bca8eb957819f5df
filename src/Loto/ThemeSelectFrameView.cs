/*
 * Builds and runs the theme selection carousel. Init lays out ThemesNumber theme frames inside the
 * snap-scroll panel along a horizontal or vertical axis, wires frame and button presses to
 * handlers that play a menu sound and raise an event, and hands the frames to ScrollRectSnap_CS.
 * When the snapped selection changes, the old frame hides its panels, the new one shows them, and
 * an open collection flips back. Collection flips use iTween to rotate a frame to 90 degrees on x,
 * swap in the shared CollectionsView after a timed coroutine, then rotate back. UpdateLobbyInfo
 * writes Photon lobby player counts onto the frames whose theme names match.
 */
using System;
using Loto.Data;
using System.Linq;
using Loto.Utility;
using UnityEngine;
using UnityEngine.UI;
using Photon;

namespace Loto
{
    public class ThemeSelectFrameView : FrameView
    {
        public float ThemesGap = 0.5f;

        [SerializeField] private ButtonView dailyBonusButton;
        [SerializeField] private ButtonView rewardedButton;
        [SerializeField] private ScrollRectSnap_CS scrollRectSnap;
        [SerializeField] private ButtonView showCollectionButton;
        public ThemeFrameView ThemeFrameViewPrefab;
        public CollectionsView CollectionsViewPrefab;
        public Sprite[] Arts;
        public int ThemesNumber;
        private ThemeFrameView[] themeFrameViews;
        public CollectionsView CollectionsView;
        private int selectedFrame;
        public bool IsHorizontal;
        public ButtonView NextButton;
        public ButtonView PrevButton;
        [SerializeField] private bool cycle;
        public int SelectedFrame
        {
            get { return selectedFrame; }
        }

        /// <summary>
        /// -1 means no theme frame is showing the collection.
        /// </summary>
        private int collectionFrame = -1;

        public event Action<int> OnSinglePlayerPressed;
        public event Action<int> OnMultiPlayerPressed;
        public event Action OnRewardedPressed;
        public event Action OnDailyBonusPressed;
        public event Action OnCollectionPressed;

        /// <summary>
        /// Used both as the tween duration and as the coroutine delay, so the swap happens once the
        /// first half of the flip ends.
        /// </summary>
        private float flipTime = 0.3f;

        public float SelectedScale = 1f;
        public float NotSelectedScale = 0.9f;

        public bool Cycle
        {
            get { return cycle; }
            set
            {
                cycle = value;
                scrollRectSnap.Cycle = value;
            }
        }

        public void InitFrame()
        {
            // Assigning through the property pushes the serialized value into scrollRectSnap
            // before the layout is built.
            Cycle = cycle;
            Init();
        }

        protected override void Init()
        {
            base.Init();

            // Created only once. When InitFrame runs again, for example from
            // MenuOrientationChangerT after an orientation change, the existing frames are
            // repositioned instead of being instantiated again.
            if (themeFrameViews == null)
            {
                themeFrameViews = new ThemeFrameView[ThemesNumber];
            }

            if (NextButton != null)
            {
                NextButton.Initialization(scrollNext);
            }

            if (PrevButton != null)
            {
                PrevButton.Initialization(scrollPrev);
            }

            // The prefab art's length along the scroll axis sets the spacing unit.
            float themeViewSize = IsHorizontal ? ThemeFrameViewPrefab.ArtRenderer.bounds.size.x : ThemeFrameViewPrefab.ArtRenderer.bounds.size.y;
            var scrollTransform = scrollRectSnap.ScrollRect.GetComponent<RectTransform>();

            // Panel length is every frame at unselected scale, plus the gaps, plus one viewport
            // length. With size 4, scale 0.9, 3 themes, gap 0.5 and a viewport width of 10, that
            // is 10.8 + 1.0 + 10 = 21.8.
            float needToExtendMenu = themeViewSize * NotSelectedScale * ThemesNumber
                                     + ThemesGap * (ThemesNumber - 1) + (IsHorizontal ? scrollTransform.rect.width : scrollTransform.rect.height);
            scrollRectSnap.panel.sizeDelta = IsHorizontal
                ? new Vector2(needToExtendMenu, scrollTransform.rect.height)
                : new Vector2(scrollTransform.rect.width, needToExtendMenu);

            // The first frame sits half a viewport in from the panel's leading edge. In the
            // example above, horizontal start = (-21.8 + 10) * 0.5 = -5.9. Vertical layouts start
            // positive and step downward, because sign is -1.
            float start = (IsHorizontal ?
                              -scrollRectSnap.panel.rect.size.x + scrollTransform.rect.width :
                              scrollRectSnap.panel.rect.size.y - scrollTransform.rect.height) * 0.5f;
            int sign = IsHorizontal ? 1 : -1;

            for (int i = 0; i < ThemesNumber; i++)
            {
                if (themeFrameViews[i] == null)
                {
                    themeFrameViews[i] = Instantiate(ThemeFrameViewPrefab, scrollRectSnap.panel.transform);
                }

                themeFrameViews[i].transform.localPosition = IsHorizontal ? new Vector3(start, 0, 0) : new Vector3(0, start, 0);
                themeFrameViews[i].Initialization(Arts[i], i);
                themeFrameViews[i].OnSinglePlayerPressed += callOnSinglePlayerPressed;
                themeFrameViews[i].OnMultiPlayerPressed += callOnMultiPlayerPressed;
                // Arts and Data.Game.bets are indexed by theme number, so each needs at least
                // ThemesNumber entries.
                themeFrameViews[i].SetBet(Data.Game.bets[i]);

                // The step is the mean of the selected and unselected sizes plus the gap: 4 * (1 +
                // 0.9) * 0.5 + 0.5 = 4.3.
                start += sign * (themeViewSize * (SelectedScale + NotSelectedScale) * 0.5f + ThemesGap);
            }

            themeFrameViews[selectedFrame].ShowPanels();
            InitCollectionsView();

            SetBonusActive(false);

            scrollRectSnap.SelectedScale = SelectedScale;
            scrollRectSnap.NotSelectedScale = NotSelectedScale;
            scrollRectSnap.IsHorizontal = IsHorizontal;
            // The order matches the theme index, so the index scrollRectSnap reports is also the
            // theme number.
            scrollRectSnap.images = themeFrameViews.Select(t => t.GetComponent<RectTransform>()).ToArray();
            
            scrollRectSnap.OnCurrentSelectionChanged += ScrollRectSnap_OnCurrentSelectionChanged;
            scrollRectSnap.Init();

            showCollectionButton.Initialization(onCollectionClick);
            dailyBonusButton.Initialization(callOnDailyBonusPressed);
            rewardedButton.Initialization(callOnRewardedPressed);
            UpdateLobbyInfo();
        }

        public AnimatedIconView GetAnimatedIcon()
        {
            return dailyBonusButton.GetComponent<AnimatedIconView>();
        }

        private void scrollNext()
        {
            SoundManager.PlaySound(SoundManager.GetSoundPackage().MenuButton);
            scrollRectSnap.SelectNext();
        }

        private void scrollPrev()
        {
            SoundManager.PlaySound(SoundManager.GetSoundPackage().MenuButton);
            scrollRectSnap.SelectPrev();
        }

        private void callOnRewardedPressed()
        {
            SoundManager.PlaySound(SoundManager.GetSoundPackage().MenuButton);
            OnRewardedPressed.SafeInvoke();
        }

        private void callOnDailyBonusPressed()
        {
            SoundManager.PlaySound(SoundManager.GetSoundPackage().MenuButton);
            OnDailyBonusPressed.SafeInvoke();
        }

        private void callOnSinglePlayerPressed(int theme)
        {
            SoundManager.PlaySound(SoundManager.GetSoundPackage().MenuButton);
            OnSinglePlayerPressed.SafeInvoke(theme);
        }

        private void callOnMultiPlayerPressed(int theme)
        {
            SoundManager.PlaySound(SoundManager.GetSoundPackage().MenuButton);
            OnMultiPlayerPressed.SafeInvoke(theme);
        }

        public void InitCollectionsView()
        {
            if (CollectionsView != null)
            {
                return;
            }

            CollectionsView = Instantiate(CollectionsViewPrefab, scrollRectSnap.panel.transform);
            CollectionsView.transform.localPosition = new Vector3(0, 0, 0);
            CollectionsView.gameObject.SetActive(false);
        }


        private void ScrollRectSnap_OnCurrentSelectionChanged(int obj)
        {
            // Uses the old selectedFrame before it is overwritten below.
            themeFrameViews[selectedFrame].HidePanels();
            themeFrameViews[obj].ShowPanels();

            if (collectionFrame != -1)
            {
                // Flips back the frame that holds the collection, not the newly selected one.
                FlipFromCollectionStart(collectionFrame);
            }

            selectedFrame = obj;
        }

        public void SetBonusActive(bool active)
        {
            dailyBonusButton.gameObject.SetActive(active);
        }

        #region collectionViewRegion

        private void onCollectionClick()
        {
            SoundManager.PlaySound(SoundManager.GetSoundPackage().MenuButton);
            OnCollectionPressed.SafeInvoke();
        }

        public void UpdateLobbyInfo()
        {
            var lobbyStat = PhotonNetwork.LobbyStatistics;

            foreach (var lobby in lobbyStat)
            {
                foreach (var view in themeFrameViews)
                {
                    // Lobbies are matched by name to Data.Game.names for each frame's theme, and
                    // only the first matching frame gets the count.
                    if (Data.Game.names[view.ThemeNumber] == lobby.Name)
                    {
                        view.PlayersText.text = lobby.PlayerCount.ToString();
                        break;
                    }
                }
            }
        }

        #endregion


        private void FlipToCollectionStart(int themeFrame)
        {
            // Rotates the frame edge-on. After flipTime the end step swaps in the collection.
            var args = iTween.Hash(
                "x", 90,
                "time", flipTime,
                "easetype", iTween.EaseType.easeInExpo
            );

            iTween.RotateTo(themeFrameViews[themeFrame].gameObject, args);

            StartCoroutine(Coroutines.WaitAndDo(flipTime, () => FlipToCollectionEnd(themeFrame)));
        }

        private void FlipToCollectionEnd(int themeFrame)
        {
            // If the selection moved or the collection was closed during the half flip, the frame
            // only rotates back.
            if (selectedFrame != themeFrame || collectionFrame == -1)
            {
                FlipFromCollectionEnd(themeFrame);
                return;
            }

            // The shared CollectionsView is reparented under the frame and its local transform
            // reset, so it sits flush on the frame before it is rotated back into view.
            CollectionsView.transform.SetParent(themeFrameViews[themeFrame].transform);
            CollectionsView.transform.localRotation = Quaternion.identity;
            CollectionsView.transform.localScale = Vector3.one;
            CollectionsView.gameObject.SetActive(true);
            CollectionsView.transform.localPosition = Vector3.zero;
            CollectionsView.ShowCollection(themeFrame);
            var args = iTween.Hash(
                "x", 0,
                "time", flipTime,
                "easetype", iTween.EaseType.easeOutExpo

            );

            iTween.RotateTo(CollectionsView.gameObject, args);
        }

        private void FlipFromCollectionEnd(int themeFrame)
        {
            // Hides the collection first, so only the theme frame rotates back to face front.
            CollectionsView.gameObject.SetActive(false);

            var args = iTween.Hash(
                "x", 0,
                "time", flipTime,
                "easetype", iTween.EaseType.easeOutExpo

            );

            iTween.RotateTo(themeFrameViews[themeFrame].gameObject, args);
        }

        private void FlipFromCollectionStart(int themeFrame)
        {
            // Cleared first, so a pending FlipToCollectionEnd sees -1 and flips back instead of
            // opening.
            collectionFrame = -1;

            // If the collection is not visible, the frame rotates back at once without the edge-on
            // step.
            if (!CollectionsView.gameObject.activeInHierarchy)
            {
                FlipFromCollectionEnd(themeFrame);
                return;
            }

            var args = iTween.Hash(
                "x", 90,
                "time", flipTime,
                "easetype", iTween.EaseType.easeInExpo

            );

            iTween.RotateTo(CollectionsView.gameObject, args);

            StartCoroutine(Coroutines.WaitAndDo(flipTime, () => FlipFromCollectionEnd(themeFrame)));
        }
    }
}
