/*
 * Word-wraps a TextMesh to a given Width by inserting line breaks between words, in play mode and
 * in the editor. DoWordWrap estimates one character's width from the current rendered width and
 * the longest line. It converts Width to a character count and refills the mesh. Update repeats
 * this whenever the text changes, the target width changes or the rendered text grows wider than
 * Width.
 */
using System.Linq;
using UnityEngine;

namespace Loto
{
    [RequireComponent(typeof (TextMesh))]
    [ExecuteInEditMode]
    public class TextMeshWordWrap : MonoBehaviour
    {
        private TextMesh textMesh;
        private MeshRenderer tmrenderer;
        public float Width;
        private float currentWidth;

        [TextArea(3, 5)] public string text;

        private bool init;

        public bool GetTextFromTextMesh;

        private void Awake()
        {
            Init();
            // An empty text field adopts whatever the mesh currently shows.
            if (text == string.Empty)
            {
                text = textMesh.text;
            }
            DoWordWrap();
        }

        private void Init()
        {
            if (init)
            {
                return;
            }
            textMesh = GetComponent<TextMesh>();
            tmrenderer = GetComponent<MeshRenderer>();
            init = true;
        }

        private string findLongestLine()
        {
            return textMesh.text.Split('\n').OrderByDescending(s => s.Length).FirstOrDefault();
        }

        public void DoWordWrap()
        {
            if (tmrenderer == null || textMesh == null)
            {
                Init();
                if (tmrenderer == null || textMesh == null)
                {
                    return;
                }
            }
        
            var worldWidth = tmrenderer.bounds.size;
            if (GetTextFromTextMesh)
            {
                text = textMesh.text.Replace("\n", string.Empty);
            }

            var longestString = findLongestLine();
            // Example: a longest line of 10 characters rendering 5 units wide gives 0.5 per
            // character, so Width 4 allows 8 characters. An empty longest line falls back to 0.1.
            float charWidth = longestString.Length != 0 ? worldWidth.x / longestString.Length : 0.1f;
            int boxChars = (int)Mathf.Floor(Width / charWidth);

            int currentPosition = 0;
            string[] words = text == null ? new string[0] : text.Split(' ');
            string finalString = string.Empty;
            foreach (var word in words)
            {

                // A word stays on the current line while position plus its length is under the
                // limit; otherwise a break goes before it and counting restarts. Each word adds
                // its length plus one for the space.
                if (currentPosition + word.Length < boxChars)
                {
                    finalString += word + " ";
                }
                else
                {
                    finalString += "\n" + word + " ";
                    currentPosition = 0;
                }

                currentPosition += word.Length + 1;
            }
            // Removes the final trailing space.
            finalString = finalString.Length > 0 ? finalString.Substring(0, finalString.Length - 1) : string.Empty;
            textMesh.text = finalString;

            currentWidth = Width;
        }


        // Update is called once per frame
        private void Update()
        {
            if (textMesh.text.Replace("\n", string.Empty) != text.Replace("\n", string.Empty) || tmrenderer.bounds.size.x > Width || currentWidth != Width)
            {
                DoWordWrap();
            }
        }
    }
}
