/*
 * On start, hands the inspector-set FaceId and Precision to the AIPadController on the same
 * object.
 */
using UnityEngine;
using UnityEngine.Networking;
using CubeBall.Game;

namespace CubeBall.Tutorial
{
    public class TutorialAIInitializer : MonoBehaviour {
        public int FaceId;
        public float Precision;

        void Start() {
            AIPadController aiPad = GetComponent<AIPadController>();
            aiPad.InitAIPad(FaceId, Precision);
        }
    }
}
