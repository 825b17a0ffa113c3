// Stand-in for Unity's networking (UNet) and its lobby, in one process: there is no wire. A
// client that connects to any address reaches this process's own lobby manager, which plays
// the server. Commands and RPCs are plain method calls. Remote clients and heard broadcasts are
// the network's part, called by the host program (stand-in only).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine.SceneManagement;

namespace UnityEngine.Networking
{
    [AttributeUsage(AttributeTargets.Method)]
    public class CommandAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Method)]
    public class ClientRpcAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Method)]
    public class ServerAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class SyncVarAttribute : Attribute { }

    public struct NetworkInstanceId
    {
        public NetworkInstanceId(uint value) => Value = value;

        public uint Value { get; }

        public static bool operator ==(NetworkInstanceId a, NetworkInstanceId b) => a.Value == b.Value;
        public static bool operator !=(NetworkInstanceId a, NetworkInstanceId b) => a.Value != b.Value;
        public override bool Equals(object other) => other is NetworkInstanceId id && id == this;
        public override int GetHashCode() => (int)Value;
    }

    public class NetworkConnection
    {
        internal GameObject player;
    }

    public sealed class NetworkIdentity : MonoBehaviour
    {
        public NetworkInstanceId netId { get; internal set; }
        public bool isLocalPlayer { get; internal set; }
    }

    public class NetworkBehaviour : MonoBehaviour
    {
        public bool isServer => NetworkServer.active;
        public bool isLocalPlayer => GetComponent<NetworkIdentity>()?.isLocalPlayer ?? false;
        public NetworkInstanceId netId => GetComponent<NetworkIdentity>()?.netId ?? default;
    }

    public class NetworkTransform : NetworkBehaviour
    {
    }

    public static class NetworkServer
    {
        static uint nextNetId;

        public static bool active { get; internal set; }

        /// <summary>
        /// Spawn only numbers the object, counting from 1, and sends nothing to clients, unlike
        /// Unity.
        /// </summary>
        public static void Spawn(GameObject obj) => obj.GetComponent<NetworkIdentity>().netId = new NetworkInstanceId(++nextNetId);

        internal static void Reset()
        {
            active = false;
            nextNetId = 0;
        }
    }

    public class NetworkManager : MonoBehaviour
    {
        public static NetworkManager singleton;

        public string networkAddress = "localhost";
        public string offlineScene = "";

        internal NetworkConnection localConnection;

        void Awake()
        {
            singleton = this;
        }

        public void StartHost()
        {
            networkAddress = "localhost";
            NetworkServer.active = true;
            OnStartServer();
            ConnectLocalClient();
        }

        /// <summary>Connects to this process's own server, which the connection plays here.</summary>
        public void StartClient()
        {
            // Marks the server active even for a joining client, unlike Unity, where a client
            // alone leaves NetworkServer.active false. So isServer is true here on every peer.
            NetworkServer.active = true;
            ConnectLocalClient();
        }

        public void StopServer()
        {
            if (!NetworkServer.active) return;
            NetworkServer.active = false;
            ServerStopped();
            OnStopServer();
        }

        public void StopClient()
        {
            var connection = localConnection;
            if (connection == null) return;
            localConnection = null;
            ClientDisconnected(connection);
            if (SceneManager.GetActiveScene().name != offlineScene) SceneManager.LoadScene(offlineScene);
        }

        public virtual void OnStartServer() { }
        public virtual void OnStopServer() { }

        internal virtual void ConnectLocalClient() => localConnection = new NetworkConnection();
        internal virtual void ClientDisconnected(NetworkConnection connection) { }
        internal virtual void ServerStopped() { }
    }

    public class NetworkLobbyPlayer : NetworkBehaviour
    {
        public byte slot;
        public bool readyToBegin;
        internal NetworkConnection connection;

        public void SendReadyToBeginMessage()
        {
            readyToBegin = true;
            ((NetworkLobbyManager)NetworkManager.singleton).CheckReadyToBegin();
        }
    }

    public class NetworkLobbyManager : NetworkManager
    {
        public string lobbyScene = "";
        public string playScene = "";
        public NetworkLobbyPlayer lobbyPlayerPrefab;
        public GameObject gamePlayerPrefab;
        public int maxPlayers = 4;
        public NetworkLobbyPlayer[] lobbySlots = new NetworkLobbyPlayer[0];

        public virtual void OnLobbyClientConnect(NetworkConnection conn) { }
        public virtual void OnLobbyClientDisconnect(NetworkConnection conn) { }
        public virtual bool OnLobbyServerSceneLoadedForPlayer(GameObject lobbyPlayer, GameObject gamePlayer) => true;
        public virtual void OnLobbyServerSceneChanged(string sceneName) { }
        public virtual void OnLobbyClientSceneChanged(NetworkConnection conn) { }
        public virtual void OnLobbyServerPlayersReady() => ServerChangeScene(playScene);
        public virtual void OnLobbyServerDisconnect(NetworkConnection conn) { }

        public void SendReturnToLobby() => ServerChangeScene(lobbyScene);

        internal override void ConnectLocalClient()
        {
            if (lobbySlots.Length != maxPlayers) lobbySlots = new NetworkLobbyPlayer[maxPlayers];
            base.ConnectLocalClient();
            OnLobbyClientConnect(localConnection);
            AddLobbyPlayer(localConnection);
        }

        internal override void ClientDisconnected(NetworkConnection connection) => OnLobbyClientDisconnect(connection);

        internal override void ServerStopped()
        {
            foreach (var player in lobbySlots.Where(p => p != null)) Destroy(player.gameObject);
            lobbySlots = new NetworkLobbyPlayer[maxPlayers];
        }

        /// <summary>Adds a copy of the lobby player prefab in the first free slot.</summary>
        int AddLobbyPlayer(NetworkConnection connection)
        {
            var slot = Array.FindIndex(lobbySlots, p => p == null);
            if (slot == -1) return -1;
            var player = Instantiate(lobbyPlayerPrefab.gameObject);
            DontDestroyOnLoad(player);
            NetworkServer.Spawn(player);
            player.GetComponent<NetworkIdentity>().isLocalPlayer = connection == localConnection;
            var lobbyPlayer = player.GetComponent<NetworkLobbyPlayer>();
            lobbyPlayer.slot = (byte)slot;
            lobbyPlayer.connection = connection;
            connection.player = player;
            lobbySlots[slot] = lobbyPlayer;
            return slot;
        }

        internal void CheckReadyToBegin()
        {
            var players = lobbySlots.Where(p => p != null).ToList();
            // There is no minPlayers check here, unlike Unity's lobby, which also waits for its
            // minimum player count.
            if (players.Count > 0 && players.All(p => p.readyToBegin)) OnLobbyServerPlayersReady();
        }

        public void ServerChangeScene(string newSceneName)
        {
            SceneManager.LoadScene(newSceneName);
            StartCoroutine(SceneChanged(newSceneName));
        }

        /// <summary>A frame after the load, once its Starts have run: the server's callbacks, then the client's.</summary>
        IEnumerator SceneChanged(string sceneName)
        {
            yield return new WaitUntil(() => SceneManager.GetActiveScene().name == sceneName);
            var players = lobbySlots.Where(p => p != null).ToList();
            if (sceneName == lobbyScene)
            {
                players.ForEach(p =>
                {
                    p.readyToBegin = false;
                    p.connection.player = p.gameObject;
                });
            }
            OnLobbyServerSceneChanged(sceneName);
            if (sceneName != lobbyScene)
            {
                foreach (var lobbyPlayer in players)
                {
                    var gamePlayer = Instantiate(gamePlayerPrefab);
                    if (!OnLobbyServerSceneLoadedForPlayer(lobbyPlayer.gameObject, gamePlayer))
                    {
                        Destroy(gamePlayer);
                        continue;
                    }
                    NetworkServer.Spawn(gamePlayer);
                    gamePlayer.GetComponent<NetworkIdentity>().isLocalPlayer = lobbyPlayer.isLocalPlayer;
                    lobbyPlayer.connection.player = gamePlayer;
                }
            }
            yield return null;
            if (localConnection != null) OnLobbyClientSceneChanged(localConnection);
        }

        /// <summary>Stand-in only: a remote client connects; returns its slot, or -1 when the lobby is full.</summary>
        public int ConnectRemoteClient() => AddLobbyPlayer(new NetworkConnection());

        /// <summary>Stand-in only: the server gets a remote client's command for its player, by name.</summary>
        public void SendCommand(int slot, string command, params string[] args)
        {
            var player = lobbySlots[slot].connection.player;
            var (target, method) = player.components
                .Select(c => (c, c.GetType().GetMethod(command, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic)))
                .First(m => m.Item2 != null);
            var values = method.GetParameters()
                .Select((p, i) => p.ParameterType.IsEnum ? Enum.Parse(p.ParameterType, args[i]) : Convert.ChangeType(args[i], p.ParameterType, System.Globalization.CultureInfo.InvariantCulture))
                .ToArray();
            World.Invoke(method, target, values);
        }

        /// <summary>Stand-in only: a remote client's player is ready to begin.</summary>
        public void ReadyRemoteClient(int slot) => lobbySlots[slot].SendReadyToBeginMessage();

        /// <summary>Stand-in only: a remote client disconnects; its slot is cleared and its player destroyed.</summary>
        public void DisconnectRemoteClient(int slot)
        {
            var lobbyPlayer = lobbySlots[slot];
            lobbySlots[slot] = null;
            if (lobbyPlayer.connection.player != lobbyPlayer.gameObject) Destroy(lobbyPlayer.connection.player);
            Destroy(lobbyPlayer.gameObject);
            OnLobbyServerDisconnect(lobbyPlayer.connection);
        }
    }

    public class NetworkDiscovery : MonoBehaviour
    {
        public bool running { get; private set; }
        public bool isServer { get; private set; }
        public bool isClient { get; private set; }

        public bool Initialize() => true;

        public bool StartAsServer()
        {
            isClient = false;
            return running = isServer = true;
        }

        public bool StartAsClient()
        {
            isServer = false;
            return running = isClient = true;
        }

        public void StopBroadcast() => running = isServer = isClient = false;

        public virtual void OnReceivedBroadcast(string fromAddress, string data) { }

        /// <summary>Stand-in only: a LAN host's broadcast is heard from an address by every listening client.</summary>
        public static void Hear(string fromAddress)
        {
            foreach (var discovery in World.objects.Where(o => o.activeInHierarchy).Select(o => o.GetComponent<NetworkDiscovery>()).Where(d => d != null && d.isClient).ToList())
            {
                // The broadcast data is always empty here, unlike Unity, which passes the host's
                // broadcast string.
                discovery.OnReceivedBroadcast(fromAddress, "");
            }
        }
    }

    public class NetworkWriter
    {
        readonly MemoryStream stream = new MemoryStream();

        public void Write(ushort value) => stream.Write(BitConverter.GetBytes(value));

        public void Write(string value)
        {
            var bytes = Encoding.UTF8.GetBytes(value ?? "");
            Write((ushort)bytes.Length);
            stream.Write(bytes);
        }

        public byte[] ToArray() => stream.ToArray();
    }

    public class NetworkReader
    {
        readonly byte[] buffer;
        int position;

        public NetworkReader(byte[] buffer) => this.buffer = buffer;

        public ushort ReadUInt16()
        {
            position += 2;
            return BitConverter.ToUInt16(buffer, position - 2);
        }

        public string ReadString()
        {
            var length = ReadUInt16();
            position += length;
            return Encoding.UTF8.GetString(buffer, position - length, length);
        }
    }
}
