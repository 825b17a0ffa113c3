/*
 * Each copy of the player object passes its synced FaceId to its own PlayerPadController. Only the
 * local player's copy then sends a command, and on the server that command waits for
 * NetworkGameManager.Instance before calling SetClientReady on it.
 */
using UnityEngine;
using UnityEngine.Networking;
using System.Collections;
using CubeBall.Game;

namespace CubeBall.NetworkMatch
{
    public class NetworkPlayerInitializer : NetworkBehaviour {

        [SyncVar]
        public int FaceId;

        void Start() {
            PlayerPadController pad = gameObject.GetComponent<PlayerPadController>();
            pad.InitPlayer(FaceId);
            if (!isLocalPlayer) {
                return;
            }
            CmdSetClientReady();
        }

        [Command]
        void CmdSetClientReady() {
            StartCoroutine(WaitThenSetClientReadyCoroutine());
        }

        [Server]
        IEnumerator WaitThenSetClientReadyCoroutine() {
            // Checked every frame, because the manager singleton may not exist yet when the
            // command arrives.
            yield return new WaitUntil(()=> NetworkGameManager.Instance != null);
            NetworkGameManager.Instance.SetClientReady();
        }
    }
}
