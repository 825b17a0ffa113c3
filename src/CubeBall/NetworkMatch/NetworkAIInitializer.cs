/*
 * Passes the server-synchronized face id and precision to the AIPadController on the same object
 * when it starts.
 */
using UnityEngine;
using UnityEngine.Networking;
using CubeBall.Game;

namespace CubeBall.NetworkMatch
{
    public class NetworkAIInitializer : NetworkBehaviour
    {
        [SyncVar]
        public int FaceId;

        [SyncVar]
        public float Precision;

        private void Start()
        {
            // Assumes an AIPadController is attached to this object.
            AIPadController controller = GetComponent< AIPadController >();
            controller.InitAIPad(FaceId, Precision);
        }
    }
}
