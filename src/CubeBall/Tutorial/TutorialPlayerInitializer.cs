/*
 * On start, passes the inspector-set FaceId to the PlayerPadController on the same object.
 */
using UnityEngine;
using UnityEngine.Networking;
using CubeBall.Game;

namespace CubeBall.Tutorial
{
    public class TutorialPlayerInitializer : MonoBehaviour {
        public int FaceId;

        void Start() {
            PlayerPadController pad = GetComponent<PlayerPadController>();
            pad.InitPlayer(FaceId);
        }
    }
}
