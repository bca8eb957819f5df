/*
 * Pairs a ButtonView with a TextMesh in the inspector and holds only these references.
 */
using UnityEngine;

namespace Loto
{
    public class ButtonViewLabel : MonoBehaviour
    {
        public ButtonView Button;
        public TextMesh TextMesh;
    }
}
