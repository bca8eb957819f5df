/*
 * Multiplayer room list frame. Init binds the create and rewarded buttons to events, and each room
 * row reports its RoomInfo through OnRoomChosen; all three play the menu sound. UpdateRooms shows
 * only rooms with free seats. It reuses row views in order, creates more when needed and hides the
 * surplus, so row views are pooled rather than destroyed.
 */
using System;
using UnityEngine;
using System.Collections.Generic;


namespace Loto
{
    public class MultiplayerRoomsFrameView : FrameView
    {
        public event Action OnCreateGamePressed;
        public event Action OnRewardedButtonPressed;
        public event Action<RoomInfo> OnRoomChosen;

        [SerializeField]
        private ButtonViewUpDown createButton;

        [SerializeField]
        private ButtonView rewardedButton;

        [SerializeField]
        private TextMesh nameText;

        [SerializeField]
        private TextMesh betText;

        [SerializeField]
        private UnityEngine.UI.VerticalLayoutGroup group;

        [SerializeField]
        private RoomFieldView roomFieldViewPrefab;

        /// <summary>
        /// Pool of row views. Entries are only ever added, and rows past the last shown room stay
        /// inactive.
        /// </summary>
        private List<RoomFieldView> rooms = new List<RoomFieldView>();

        protected override void Init()
        {
            base.Init();

            createButton.Initialization(callCreateGame);
            rewardedButton.Initialization(watchRewarded);
        }

        private void callCreateGame()
        {
            SoundManager<MenuSoundPackage>.PlaySound(SoundManager<MenuSoundPackage>.Sounds.MenuButton);
            DelegateExtension.SafeInvoke(OnCreateGamePressed);
        } 

        private void watchRewarded()
        {
            SoundManager<MenuSoundPackage>.PlaySound(SoundManager<MenuSoundPackage>.Sounds.MenuButton);
            DelegateExtension.SafeInvoke(OnRewardedButtonPressed);
        }

        public void SetNameBet(string name, int bet)
        {
            nameText.text = name;
            betText.text = bet.ToString();
        }

        void OnClickField(RoomInfo info)
        {
            SoundManager<MenuSoundPackage>.PlaySound(SoundManager<MenuSoundPackage>.Sounds.MenuButton);
            DelegateExtension.SafeInvoke(OnRoomChosen, info);
        }

        void AddField(RoomInfo info)
        {
            // Each new row is named after its room and parented without keeping its world
            // position, so the layout group places it.
            RoomFieldView field = Instantiate(roomFieldViewPrefab);
            field.transform.name = info.Name;
            field.transform.SetParent(group.transform, false);
            field.Initialization(info, OnClickField);
            rooms.Add(field);
        }

        /// <summary>
        /// The parameter shadows the field, so this.rooms is the view pool and rooms is the
        /// incoming data.
        /// </summary>
        public void UpdateRooms(RoomInfo[] rooms)
        {
            int index = 0;
            for (int i = 0; i < rooms.Length; i++)
            {
                RoomInfo info = rooms[i];
                // Full rooms are skipped without taking a row.
                if (info.PlayerCount >= info.MaxPlayers)
                {
                    continue;
                }
                if (index < this.rooms.Count)
                {
                    this.rooms[index].UpdateInfo(info);
                    this.rooms[index].gameObject.SetActive(true);
                }
                else
                {
                    AddField(info);
                }
                index++;
            }

            // For example, 5 rooms with 2 full and 4 pooled views leave index at 3. Views 0 to 2
            // show rooms and view 3 is hidden.
            for (int i = this.rooms.Count - 1; i >= index; i--)
            {
                this.rooms[i].gameObject.SetActive(false);
            }
        }
    }
}
