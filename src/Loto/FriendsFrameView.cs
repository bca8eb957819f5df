/*
 * Friend list frame. ShowFriends creates one field per friend under the layout group and starts
 * downloading each friend's avatar. Downloads can finish in any order, so each result is stored by
 * friend index until all have arrived. Then the images are packed into one atlas, and every field
 * gets the atlas with its own rectangle. Invite clicks from fields are raised again as
 * OnInviteFriend with the user. RemoveFriends destroys the fields and resets the lists.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using com.playGenesis.VkUnityPlugin;

namespace Loto
{
    public class FriendsFrameView : FrameView
    {
        public event Action<VKUser> OnInviteFriend;

        public GameObject prefFriendField;
        public List<FriendFieldView> friendFields;

        public UnityEngine.UI.VerticalLayoutGroup group;
        private List<VKUser> friends;

        public Texture2D emptyTexture;
        private SortedList<int, Texture2D> listTextures;
        private Texture2D atlas;
        private Rect[] rects;

		/// <summary>
		/// Number of avatars expected before the atlas is built. ShowFriends sets it to the friend
		/// count.
		/// </summary>
		private int countFriends = 30;

        public void Initialization()
        {
			friendFields = new List<FriendFieldView>();
			friends = new List<VKUser>();
			listTextures = new SortedList<int, Texture2D>(countFriends);
        }

        public void UpdateFriendText(string userId, string text, Color color)
        {
            long id;
            // An id that is not a number is ignored. Only the first field whose user id matches
            // gets the text and color.
            if (!long.TryParse(userId, out id))
            {
                return;
            }

            for (int j = 0; j < friendFields.Count; j++)
            {
                if (friendFields[j].GetUser().id == id)
                {
                    friendFields[j].invite_t.text = text;
                    friendFields[j].invite_t.color = color;
                    return;
                }
            }
        }

        public void RemoveFriends()
        {
            // Stopping coroutines first keeps downloads started for the old list from adding
            // textures to the new one.
            StopAllCoroutines();
            for (int i = 0; i < friendFields.Count; i++)
            {
                GameObject.Destroy(friendFields[i].gameObject);
            }
            friendFields = new List<FriendFieldView>();
            friends = new List<VKUser>();
            listTextures = new SortedList<int, Texture2D>(countFriends);
        }

        public void ShowFriends(List<VKUser> friends)
        {
            // With an empty list no downloads start, so no atlas is built.
            countFriends = friends.Count;

            this.friends = friends;
            AddFields();
        }

        private void AddFields()
        {
            for (int i = 0; i < friends.Count; i++)
            {
                GameObject go = UnityEngine.Object.Instantiate(prefFriendField);
                go.transform.name = "friend_" + i;
                go.transform.SetParent(group.transform, false);
                FriendFieldView item = go.GetComponent<FriendFieldView>();
                item.Initialization(friends[i]);
                StartCoroutine(LoadAvatar(i, friends[i].photo_50));
                item.OnInviteClicked += Field_OnInviteClicked;
                friendFields.Add(item);
            }
        }

        private IEnumerator LoadAvatar(int i, string url)
        {
            // An empty URL gets the placeholder texture, and so does a failed download. Every
            // index gets filled, so the expected count can be reached.
            if (url == string.Empty)
            {
                AddTexture(i, emptyTexture);
                yield break;
            }

            WWW www = new WWW(url);
            yield return www;
            if (www.error == null || www.error == string.Empty)
            {
                AddTexture(i, www.texture);
            }
            else
            {
                AddTexture(i, emptyTexture);
            }
        }

        void Field_OnInviteClicked(VKUser obj)
        {
            SoundManager<MenuSoundPackage>.PlaySound(SoundManager<MenuSoundPackage>.Sounds.MenuButton);
            DelegateExtension.SafeInvoke(OnInviteFriend, obj);
        }

        private void AddTexture(int i, Texture2D texture)
        {
            // Textures are keyed by index in a SortedList, so Values come out in friend order and
            // rects[i] matches field i.
            if (!listTextures.ContainsKey(i))
            {
                listTextures.Add(i, texture);
            }
            else
            {
                listTextures[i] = texture;
            }

            if (listTextures.Count == countFriends)
            {
                Texture2D[] textures = new Texture2D[countFriends];
                listTextures.Values.CopyTo(textures, 0);
                // PackTextures may grow the 256 by 256 atlas to fit. It returns one UV rectangle
                // per texture, in the order the textures were given.
                atlas = new Texture2D(256, 256);
                rects = atlas.PackTextures(textures, 1);
                listTextures.Clear();
                textures = null;
                SetAvatars();
            }
        }

        private void SetAvatars()
        {
            for (int i = 0; i < friendFields.Count; i++)
            {
                friendFields[i].SetTexture(atlas, rects[i]);
            }
        }
    }
}
