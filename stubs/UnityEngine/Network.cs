// Stands in for the Unity engine's networking (Network, NetworkPlayer, NetworkConnectionError, HostData)
// and for its master server, a game server in Unity's case (MasterServer, MasterServerEvent). Plain and on
// this machine only: servers listen on this machine's ports, the master server's host list is kept here,
// and no address outside this machine is ever used. The copies of the game running on this machine (see
// Host.RunAnotherInstance) each have their own connection; the one the host drives answers Network's calls.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum NetworkConnectionError
    {
        NoError = 0,
        ConnectionFailed,
        TooManyConnectedPlayers,
        AlreadyConnectedToAnotherServer,
        CreateSocketOrThreadFailure
    }

    public enum MasterServerEvent
    {
        RegistrationFailedNoServer,
        RegistrationSucceeded,
        HostListReceived
    }

    /// <summary>A peer of a game: 0 is the server, its clients are numbered from 1 in the order they connect.</summary>
    public struct NetworkPlayer
    {
        internal int _index;

        internal NetworkPlayer(int index) { _index = index; }

        public override string ToString() { return _index.ToString(); }
    }

    /// <summary>A host as the master server lists it.</summary>
    public class HostData
    {
        public string gameType { get; set; }
        public string gameName { get; set; }
        public int port { get; set; }
    }

    public static class Network
    {
        /// <summary>One copy of the game on this machine: its connection and its last host list.</summary>
        internal class Peer
        {
            internal bool isServer;
            internal Peer server;
            internal int player = -1;
            internal int port;
            internal int maxConnections;
            internal int nextPlayer;
            internal readonly List<Peer> clients = new List<Peer>();
            internal HostData registration;
            internal HostData[] hostList = new HostData[0];
        }

        /// <summary>The servers listening on this machine's ports.</summary>
        private static readonly Dictionary<int, Peer> s_listening = new Dictionary<int, Peer>();

        internal static Peer s_peer = new Peer();

        internal static void Reset()
        {
            s_listening.Clear();
            s_peer = new Peer();
        }

        public static bool isServer { get { return s_peer.isServer; } }
        public static bool isClient { get { return s_peer.server != null; } }
        public static NetworkPlayer player { get { return new NetworkPlayer(s_peer.player); } }

        /// <summary>No address here reaches outside this machine.</summary>
        public static bool HavePublicAddress() { return false; }

        /// <summary>Listens on that port of this machine; OnServerInitialized is sent to the scene's scripts.</summary>
        public static NetworkConnectionError InitializeServer(int connections, int listenPort, bool useNat)
        {
            if (isServer || isClient) {
                return NetworkConnectionError.AlreadyConnectedToAnotherServer;
            }
            if (s_listening.ContainsKey(listenPort)) {
                Debug.LogError("Failed to initialize network interface. Is the listen port already in use?");
                return NetworkConnectionError.CreateSocketOrThreadFailure;
            }
            s_peer.isServer = true;
            s_peer.player = 0;
            s_peer.nextPlayer = 1;
            s_peer.port = listenPort;
            s_peer.maxConnections = connections;
            s_listening[listenPort] = s_peer;
            SendToScene("OnServerInitialized", null);
            return NetworkConnectionError.NoError;
        }

        /// <summary>Connects to the server listening on the host's port of this machine; OnConnectedToServer is sent to the scene's scripts.</summary>
        public static NetworkConnectionError Connect(HostData hostData)
        {
            if (isServer || isClient) {
                return NetworkConnectionError.AlreadyConnectedToAnotherServer;
            }
            Peer server;
            if (!s_listening.TryGetValue(hostData.port, out server)) {
                return NetworkConnectionError.ConnectionFailed;
            }
            if (server.clients.Count >= server.maxConnections) {
                return NetworkConnectionError.TooManyConnectedPlayers;
            }
            server.clients.Add(s_peer);
            s_peer.server = server;
            s_peer.player = server.nextPlayer++;
            SendToScene("OnConnectedToServer", null);
            return NetworkConnectionError.NoError;
        }

        /// <summary>Closes the connection; a server stops listening and drops its clients.</summary>
        public static void Disconnect()
        {
            if (isServer) {
                s_listening.Remove(s_peer.port);
                foreach (Peer client in s_peer.clients) {
                    client.server = null;
                    client.player = -1;
                }
                s_peer.clients.Clear();
                s_peer.isServer = false;
            } else if (isClient) {
                s_peer.server.clients.Remove(s_peer);
                s_peer.server = null;
            }
            s_peer.player = -1;
        }

        /// <summary>Instantiates the prefab in this copy's scene (the other copies' scenes are not run here).</summary>
        public static Object Instantiate(Object prefab, Vector3 position, Quaternion rotation, int group)
        {
            if (!isServer && !isClient) {
                Debug.LogError("Failed Network.Instantiate because we are not connected.");
                return null;
            }
            return Object.Instantiate(prefab, position, rotation);
        }

        internal static void SendToScene(string message, object arg)
        {
            foreach (Component c in Host.s_components.ToArray()) {
                if (c is MonoBehaviour && c.isLive) {
                    Host.Send(c, message, arg);
                }
            }
        }
    }

    /// <summary>The master server: the hosts registered by the servers on this machine, listed by game type.</summary>
    public static class MasterServer
    {
        private static readonly List<HostData> s_hosts = new List<HostData>();

        internal static void Reset() { s_hosts.Clear(); }

        /// <summary>Lists this server under the game type; OnMasterServerEvent tells how it went.</summary>
        public static void RegisterHost(string gameTypeName, string gameName, string comment)
        {
            Network.Peer peer = Network.s_peer;
            if (!peer.isServer) {
                Network.SendToScene("OnMasterServerEvent", MasterServerEvent.RegistrationFailedNoServer);
                return;
            }
            s_hosts.Remove(peer.registration);
            peer.registration = new HostData {
                gameType = gameTypeName,
                gameName = gameName,
                port = peer.port
            };
            s_hosts.Add(peer.registration);
            Network.SendToScene("OnMasterServerEvent", MasterServerEvent.RegistrationSucceeded);
        }

        public static void UnregisterHost()
        {
            s_hosts.Remove(Network.s_peer.registration);
            Network.s_peer.registration = null;
        }

        /// <summary>Receives the hosts now registered under the game type (then OnMasterServerEvent HostListReceived).</summary>
        public static void RequestHostList(string gameTypeName)
        {
            Network.s_peer.hostList = s_hosts.FindAll(h => h.gameType == gameTypeName).ToArray();
            Network.SendToScene("OnMasterServerEvent", MasterServerEvent.HostListReceived);
        }

        /// <summary>The last host list received; empty before any.</summary>
        public static HostData[] PollHostList() { return (HostData[])Network.s_peer.hostList.Clone(); }
    }
}
