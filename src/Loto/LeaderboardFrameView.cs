/*
 * Leaderboard frame. InitLeaderboard fills the top leader slots, then shows one row per score. It
 * reuses earlier rows, creates missing ones and destroys extras. Each row's avatar is downloaded
 * and stored by row index. Once every row has a texture, the textures are packed into one atlas
 * that each row draws from through its own rectangle. An init flag lets setup run from Awake or
 * from the first AddFields, whichever comes first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Loto
{
    public class LeaderboardFrameView : FrameView
    {
        public LeaderFieldView[] leaders;
        public GameObject boardFieldPref;
        public UnityEngine.UI.VerticalLayoutGroup group;
        public Texture2D emptyTexture;

        private List<BoardFieldView> fields;
        private SortedList<int, Texture2D> listTextures;
        private Texture2D atlas;

        private Rect[] rects;
        private bool init;

        private int countFields = 10;

        public void Initialization()
        {
            fields = new List<BoardFieldView>();
			// Runs FrameView's Init, which binds the back button.
			Init();
            listTextures = new SortedList<int, Texture2D>(countFields);
            init = true;
        }

        void Awake()
        {
            // The flag keeps a second call from replacing the row list and the texture list.
            if (!init)
            {
                Initialization();
            }
        }

        private void AddFields(Protocols.LeaderboardProtocol.Player[] scores)
        {
            if (!init)
            {
                Initialization();
            }

            for (int i = 0; i < scores.Length; i++)
            {
                if (i >= fields.Count)
                {
                    GameObject go = UnityEngine.Object.Instantiate(boardFieldPref);
                    go.transform.name = "field_" + i;
                    go.transform.SetParent(group.transform, false);
                    BoardFieldView item = go.GetComponent<BoardFieldView>();
                    fields.Add(item);
                }

                fields[i].Initialization(scores[i]);
                StartCoroutine(LoadAvatar(i, scores[i].avatar));
            }
            // Rows past the new score count are destroyed, and GetRange drops them from the list.
            // For example, 12 rows and 8 scores keep rows 0 to 7.
            for (int i = scores.Length; i < fields.Count; i++)
                Destroy(fields[i].gameObject);
            fields = fields.GetRange(0, scores.Length);
        }

        private IEnumerator LoadAvatar(int i, string url)
        {
            if (url == string.Empty)
            {
                AddTexture(i, emptyTexture);
                yield break;
            }

            WWW www = new WWW(url);
            yield return www;
            if (string.IsNullOrEmpty(www.error))
            {
                AddTexture(i, www.texture);
            }
            else
            {
                AddTexture(i, emptyTexture);
            }
        }

        private void AddTexture(int i, Texture2D texture)
        {
            if (listTextures.ContainsKey(i))
            {
                listTextures[i] = texture;
            }
            else
            {
                listTextures.Add(i, texture);
            }

            // countFields was set to the score count before the downloads started, so the atlas is
            // built only once every row has reported.
            if (listTextures.Count == countFields)
            {
                Texture2D[] textures = new Texture2D[countFields];
                listTextures.Values.CopyTo(textures, 0);
                atlas = new Texture2D(512, 512);
                rects = atlas.PackTextures(textures, 1);
                listTextures.Clear();
                textures = null;
                SetAvatars();
            }
        }

        private void SetAvatars()
        {
            for (int i = 0; i < fields.Count; i++)
            {
                fields[i].SetTexture(atlas, rects[i]);
            }
        }

        void InitLeaders(Protocols.LeaderboardProtocol.Player[] top)
        {
            for (int i = 0; i < top.Length; i++)
            {
                // leaders needs at least as many slots as top has entries.
                leaders[i].Initialization(top[i]);
            }
        }

        public void InitLeaderboard(Protocols.LeaderboardProtocol.Response leaderboard)
        {
            // Unity's overloaded equality makes a destroyed frame compare equal to null, so a
            // response that arrives after destruction is dropped.
            if (this == null)
                return;

            InitLeaders(leaderboard.top);
            countFields = leaderboard.scores.Length;
            AddFields(leaderboard.scores);
        }
    }
}
