/*
 * Draws an optional solid-color box at the bottom center of the screen with IMGUI. The color comes
 * from a 1×1 texture used as the box background.
 */
using UnityEngine;

namespace Loto.Utility
{
    public class EditorBanner : MonoBehaviour
    {
        public Vector2 Size = new Vector2(10, 10);

        public bool Enabled = false;
        /// <summary>
        /// Reads and writes the texture's single pixel, and Apply sends the change to the GPU. It
        /// needs Awake to have created the texture.
        /// </summary>
        public Color Color { get { return texture.GetPixel(0, 0); }
            set { texture.SetPixel(0, 0, value); texture.Apply(); } }

        GUIStyle rectStyle;
        Texture2D texture;

        void Awake() {
            texture = new Texture2D(1,1);
            Color = Color.white;

            rectStyle = new GUIStyle();
            rectStyle.normal.background = texture;
        } 

        void OnGUI()
        {
            // Centered horizontally and resting on the bottom edge; on a 1920×1080 screen, Size
            // 10×10 puts the box at x 955, y 1070.
            if (Enabled)
                GUI.Box(new Rect(Screen.width / 2 - Size.x / 2, Screen.height - Size.y, Size.x, Size.y), GUIContent.none, rectStyle);
        }
    }
}
