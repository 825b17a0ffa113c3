/*
 * Runs the lobby for a networked match: it tracks in PlayerPerFace which human, AI difficulty or
 * nobody holds each face, along with the ball and arena options. Each Toggle or Change method
 * updates that state and then broadcasts it to every lobby player through their RPCs. When all
 * players are ready, the server loads the scene for the chosen arena. It then gives each human
 * game player the face found for its slot and spawns an AI object for each AI face. Start sets the
 * shared Instance and the option defaults.
 */
using System.Collections.Generic;
using System.Linq;
using CubeBall.Tools;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using static CubeBall.Tools.Constants;

namespace CubeBall.NetworkMatch
{
    public class CustomNetworkLobbyManager : NetworkLobbyManager
    {
        /// <summary>
        /// Assigned in Start, so it is null until that runs.
        /// </summary>
        public static CustomNetworkLobbyManager Instance;

        public bool ResetBall { get; private set; }
        public bool MultiBall { get; private set; }
        public bool AccelerateBall { get; private set; }
        public int ArenaId { get; private set; }

        public float BallSpeed { get; private set; }

        public GameObject AIPlayerPrefab;

        /// <summary>
        /// Indexed by face id; each entry is either a lobby slot id (zero or more) for a human, or
        /// one of the FACE_EMPTY / FACE_AI_* codes.
        /// </summary>
        public int[] PlayerPerFace = EMPTY_PLAYER_PER_FACE;

        public UnityEvent OnLobbyClientConnected = new UnityEvent();
        public UnityEvent OnLobbyClientDisconnected = new UnityEvent();

        public string SmallArenaScene = "SmallGameScene";
        public string BigArenaScene = "BigGameScene";

        /// <summary>
        /// Skips empty slots and maps each lobby player to its LobbyPlayerController, which is the
        /// target of every broadcast RPC below.
        /// </summary>
        public IEnumerable<LobbyPlayerController> LobbyPlayers => lobbySlots
            .Where(lobbyPlayer => lobbyPlayer != null)
            .Select(lobbyPlayer => lobbyPlayer.GetComponent<LobbyPlayerController>());

        public override void OnLobbyClientConnect(NetworkConnection conn)
        {
            base.OnLobbyClientConnect(conn);

            OnLobbyClientConnected.Invoke();
        }

        public override void OnLobbyClientDisconnect(NetworkConnection conn)
        {
            base.OnLobbyClientDisconnect(conn);

            OnLobbyClientDisconnected.Invoke();
        }

        public override void OnStopServer()
        {
            base.OnStopServer();
            // EMPTY_PLAYER_PER_FACE builds a fresh array, so no face assignment carries over to the
            // next lobby.
            PlayerPerFace = EMPTY_PLAYER_PER_FACE;
        }

        public override void OnStartServer()
        {
            base.OnStartServer();

            // Advertises this server on the local network as soon as it starts, using a
            // NetworkDiscovery component that must sit on the same GameObject.
            var networkDiscovery = gameObject.GetComponent<NetworkDiscovery>();
            networkDiscovery.Initialize();
            networkDiscovery.StartAsServer();
        }

        /// <summary>
        /// Called for each player once the game scene loads: copies the face held by the player's
        /// slot into the game player, and a slot with no face gets NO_FACE. Returning true lets the
        /// lobby replace the lobby player with the game player.
        /// </summary>
        public override bool OnLobbyServerSceneLoadedForPlayer(GameObject lobbyPlayer, GameObject gamePlayer)
        {
            var playerSlotId = lobbyPlayer.GetComponent<NetworkLobbyPlayer>().slot;

            var faceId = FindPlayerFaceId(playerSlotId);

            var gamePlayerInitializer = gamePlayer.GetComponent<NetworkPlayerInitializer>();
            gamePlayerInitializer.FaceId = faceId;

            return true;
        }

        public override void OnLobbyServerSceneChanged(string sceneName)
        {
            base.OnLobbyServerSceneChanged(sceneName);

            // A return to the lobby re-raises the connected event; any other scene counts as the
            // game scene, where the AI players are spawned.
            if (sceneName == lobbyScene)
            {
                InitLobbySceneOnServer();
            }
            else
            {
                SpawnAIPlayers();
            }
        }

        public override void OnLobbyClientSceneChanged(NetworkConnection conn)
        {
            base.OnLobbyClientSceneChanged(conn);

            // Only in the lobby does the local player ask the server to resend all options, so its
            // UI shows the current state after arriving there.
            if (SceneManager.GetActiveScene().name == lobbyScene)
            {
                LobbyPlayerController.LocalLobbyPlayerInstance.CmdUpdateGameOptionsOnClients();
            }
        }

        public override void OnLobbyServerPlayersReady()
        {
            var gameSceneName = GetSceneNameForArenaId(ArenaId);

            ServerChangeScene(gameSceneName);
        }

        public override void OnLobbyServerDisconnect(NetworkConnection conn)
        {
            // Clears every face whose human slot is no longer held by any lobby player and
            // broadcasts the result before the base class handles the disconnect.
            PlayerPerFace
                .Where(playerSlotId => playerSlotId >= 0 && !lobbySlots.Any(lp => lp != null && lp.slot == playerSlotId))
                .ForEach(playerSlotId =>
                {
                    RemovePlayerFromFaces(playerSlotId, FACE_EMPTY);
                });

            UpdatePlayerPerFaceOnClients();

            base.OnLobbyServerDisconnect(conn);
        }

        void Start()
        {
            // Publishes the singleton and resets faces and options to their defaults before the
            // lobby scene is loaded.
            Instance = this;
            PlayerPerFace = EMPTY_PLAYER_PER_FACE;
            ResetBall = true;
            MultiBall = false;
            AccelerateBall = false;
            BallSpeed = 5f;
            ArenaId = ARENA_TYPE_SMALL;

            SceneManager.LoadScene(lobbyScene);
        }

        void InitLobbySceneOnServer()
        {
            OnLobbyClientConnected.Invoke();
        }

        void SpawnAIPlayers()
        {
            // Each face holding one of the three AI codes gets its own spawned AI; empty and human
            // faces are skipped.
            for (byte faceToCheck = 0; faceToCheck < PlayerPerFace.Length; faceToCheck++)
            {
                if (PlayerPerFace[faceToCheck] != FACE_AI_EASY && PlayerPerFace[faceToCheck] != FACE_AI_MEDIUM && PlayerPerFace[faceToCheck] != FACE_AI_HARD)
                {
                    continue;
                }

                var aiInstance = Instantiate(AIPlayerPrefab);
                var aiPlayerInitializer = aiInstance.GetComponent<NetworkAIInitializer>();

                aiPlayerInitializer.FaceId = faceToCheck;
                // Easy maps to 2.5, medium to 2 and anything else here, which can only be hard, to
                // 1.5.
                aiPlayerInitializer.Precision = PlayerPerFace[faceToCheck] == FACE_AI_EASY ? 2.5f
                                                        : PlayerPerFace[faceToCheck] == FACE_AI_MEDIUM ? 2f : 1.5f;

                NetworkServer.Spawn(aiInstance);
            }
        }

        void UpdatePlayerPerFaceOnClients()
        {
            // Codes become display labels and slot ids become one-based names, so slot 0 shows as
            // "Player 1"; the whole array is then sent to every lobby player.
            var playerStringPerFace = PlayerPerFace.Select(player => player == FACE_EMPTY ? "Empty"
                                                                     : player == FACE_AI_EASY ? "AI\n(easy)"
                                                                     : player == FACE_AI_MEDIUM ? "AI\n(medium)"
                                                                     : player == FACE_AI_HARD ? "AI\n(hard)"
                                                                     : $"Player {player + 1}")
                                                    .ToArray();

            LobbyPlayers.ForEach(lp => lp.RpcPlayerPerFaceChanged(playerStringPerFace));
        }

        public void ToggleSpectatorMode(int playerSlotId)
        {
            // Only empties the face this slot holds, if any, leaving the player without a face.
            RemovePlayerFromFaces(playerSlotId, FACE_EMPTY);
            UpdatePlayerPerFaceOnClients();
        }

        public void ToggleResetBall(bool resetBall)
        {
            ResetBall = resetBall;

            LobbyPlayers.ForEach(lp => lp.RpcResetBallChanged(resetBall));
        }

        public void ToggleMultiBall(bool multiball)
        {
            MultiBall = multiball;

            LobbyPlayers.ForEach(lp => lp.RpcMultiBallChanged(multiball));
        }

        internal void ToggleAccelerateBall(bool accelerateBall)
        {
            AccelerateBall = accelerateBall;

            LobbyPlayers.ForEach(lp => lp.RpcAccelerateBallChanged(accelerateBall));
        }

        public void ToggleArenaId()
        {
            // Flips between the two arena types; any other value becomes small.
            ArenaId = ArenaId == ARENA_TYPE_SMALL ? ARENA_TYPE_BIG : ARENA_TYPE_SMALL;

            LobbyPlayers.ForEach(lp => lp.RpcArenaIdChanged(ArenaId));
        }

        public void ChangeBallSpeed(float newSpeed)
        {
            BallSpeed = newSpeed;

            LobbyPlayers.ForEach(lp => lp.RpcBallSpeedChanged(newSpeed));
        }

        string GetSceneNameForArenaId(int arenaId)
        {
            switch (arenaId)
            {
                case ARENA_TYPE_BIG:
                    return BigArenaScene;
                case ARENA_TYPE_SMALL:
                    return SmallArenaScene;
                default:
                    // An unknown arena id falls back to the base class's playScene.
                    return playScene;
            }
        }

        public void ToggleFace(Constants.Face face, int playerSlotId)
        {
            // Each click advances the face one step: empty, then AI easy, AI medium and AI hard,
            // then the clicking player, who leaves whatever face they held before.
            switch (PlayerPerFace[(int)face])
            {
                case FACE_EMPTY: //Toggle PlayerPerFace State on click
                    PlayerPerFace[(int)face] = FACE_AI_EASY;
                    break;
                case FACE_AI_EASY:
                    PlayerPerFace[(int)face] = FACE_AI_MEDIUM;
                    break;
                case FACE_AI_MEDIUM:
                    PlayerPerFace[(int)face] = FACE_AI_HARD;
                    break;
                case FACE_AI_HARD:
                    RemovePlayerFromFaces(playerSlotId);
                    PlayerPerFace[(int)face] = playerSlotId;
                    break;
                default: //player
                    // Clicking another human's face swaps the two players. For example, if slot 0
                    // is on face 0 and clicks face 2, held by slot 1, then face 0 gets slot 1 and
                    // face 2 gets slot 0. Clicking one's own face changes nothing.
                    if (PlayerPerFace[(int)face] != playerSlotId && PlayerPerFace[(int)face] >= 0)
                    {
                        int previousPlayerId = PlayerPerFace[(int)face];
                        RemovePlayerFromFaces(playerSlotId, playerToUseInstead: previousPlayerId);
                        PlayerPerFace[(int)face] = playerSlotId;
                    }
                    break;
            }

            UpdatePlayerPerFaceOnClients();
        }

        public void AssignPlayerToFirstAvailableFace(NetworkLobbyPlayer lobbyPlayer)
        {
            // Prefers an empty face and otherwise displaces an AI, easiest first. If every face is
            // human, the player gets no face, but the state is still broadcast.
            int nextEmptyFaceId = GetNextEmptyFaceId();

            if (nextEmptyFaceId == NO_FACE)
            {
                nextEmptyFaceId = GetNextAIFaceId();
            }

            if (nextEmptyFaceId != NO_FACE)
            {
                PlayerPerFace[nextEmptyFaceId] = lobbyPlayer.slot;
            }

            UpdatePlayerPerFaceOnClients();
        }

        int FindPlayerFaceId(int playerSlotId)
        {
            // Returns the lowest face holding the value; the same search is used to find the empty
            // and AI codes.
            for (int i = 0; i < PlayerPerFace.Length; i++)
            {
                if (PlayerPerFace[i] == playerSlotId)
                {
                    return i;
                }
            }

            return NO_FACE;
        }

        /// <summary>
        /// Overwrites only the first face holding the slot; with the default argument, that face
        /// becomes empty.
        /// </summary>
        void RemovePlayerFromFaces(int playerSlotId, int playerToUseInstead = FACE_EMPTY)
        {
            int faceId = FindPlayerFaceId(playerSlotId);

            if (faceId != NO_FACE)
            {
                PlayerPerFace[faceId] = playerToUseInstead;
            }
        }

        int GetNextEmptyFaceId()
        {
            return FindPlayerFaceId(FACE_EMPTY);
        }

        int GetNextAIFaceId()
        {
            // Searches the AI levels in order, so the easiest AI is replaced first.
            int AIFaceId = FindPlayerFaceId(FACE_AI_EASY);

            if (AIFaceId == NO_FACE)
            {
                AIFaceId = FindPlayerFaceId(FACE_AI_MEDIUM);
            }

            if (AIFaceId == NO_FACE)
            {
                AIFaceId = FindPlayerFaceId(FACE_AI_HARD);
            }

            return AIFaceId;
        }

        public void UpdateGameOptionsOnClients()
        {
            // Resends the full lobby state, faces and all five options, to each lobby player.
            UpdatePlayerPerFaceOnClients();

            LobbyPlayers.ForEach(lp =>
            {
                lp.RpcAccelerateBallChanged(AccelerateBall);
                lp.RpcArenaIdChanged(ArenaId);
                lp.RpcBallSpeedChanged(BallSpeed);
                lp.RpcMultiBallChanged(MultiBall);
                lp.RpcResetBallChanged(ResetBall);
            });
        }
    }
}
