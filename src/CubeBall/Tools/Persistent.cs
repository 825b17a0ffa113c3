/*
 * Keeps its game object alive across scene loads, starting from Awake.
 */
using UnityEngine;

namespace CubeBall.Tools
{
    public class Persistent : MonoBehaviour {
        void Awake() {
            DontDestroyOnLoad(gameObject);
        }
    }
}
