/*
 * Recenters the GvrViewer view once, when this component's object starts.
 */
using UnityEngine;

namespace CubeBall.Tools
{
    public class GvrRecenterOnStart : MonoBehaviour {
        void Start() {
            GvrViewer.Instance.Recenter();
        }
    }
}
