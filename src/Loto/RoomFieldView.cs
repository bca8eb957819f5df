/*
 * One row of a room list. It shows a room's short name, its speed setting and its filled player
 * slots, and it passes the room to the stored callback when its UI element is clicked.
 */
using Loto.Network.Property;
using static Loto.Network.Property.Value;
using UnityEngine;

namespace Loto
{
    public class RoomFieldView : MonoBehaviour
    {
        [SerializeField] UnityEngine.UI.Text nameText;
        [SerializeField] UnityEngine.UI.Text speedText;
        [SerializeField] Sprite activePlayer;
        [SerializeField] Sprite unactivePlayer;
        [SerializeField] public UnityEngine.UI.Image[] players;

        RoomInfo roomInfo;

        System.Action<RoomInfo> callback;

        public void Initialization(RoomInfo roomInfo, System.Action<RoomInfo> callback)
        {
            this.callback = callback;
            this.roomInfo = roomInfo;

            UpdateInfo(roomInfo);
        }

        public void UpdateInfo(RoomInfo info)
        {
            roomInfo = info;
            // Name needs at least three characters, because Substring(0, 3) throws otherwise; a
            // name starting with "abc" shows as "Room-abc".
            SetName(string.Format("Room-{0}", info.Name.Substring(0, 3)));
            // The custom-property key is the speed key formatted as its decimal number.
            SetSpeed(info.CustomProperties[Key.Room.Speed.ToString("D")]);
            SetPlayers(info.PlayerCount, info.MaxPlayers);
        }

        public void OnUIClick()
        {
            // Sends the latest info given to UpdateInfo; Initialization must have set the callback
            // first.
            callback(roomInfo);
        }

        private void SetName(string name)
        {
            nameText.text = name;
        }

        private void SetSpeed(object speed)
        {
            // The stored object is cast to Speed and shown by its member name.
            speedText.text = ((Speed)speed).ToString("F");
        }

        private void SetPlayers(int countPlayers, int maxPlayers)
        {
            for (int i = 0; i < players.Length; ++i)
            {
                // Slots from maxPlayers on are hidden, and slots before countPlayers are active.
                // With 4 slots, a max of 3 and a count of 2, slots 0 and 1 are active, slot 2 is
                // inactive and slot 3 is hidden.
                players[i].enabled = i < maxPlayers;
                players[i].sprite = (i < countPlayers) ? activePlayer : unactivePlayer;
            }
        }
    }
}
