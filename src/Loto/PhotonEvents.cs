/*
 * A MonoBehaviour with only an empty constructor and no behavior of its own.
 */
using UnityEngine;

namespace Loto
{
    public class PhotonEvents : MonoBehaviour
    {
        public PhotonEvents()
        {
        }
    }
}
