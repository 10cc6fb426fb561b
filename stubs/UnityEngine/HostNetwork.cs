// Stands in for the Unity engine: the host's side of networking (the game quitting, another copy of the
// game started on this machine) and its part of Host.Reset.
namespace UnityEngine
{
    public static partial class Host
    {
        /// <summary>The game quits: OnApplicationQuit is sent to the scene's scripts.</summary>
        public static void Quit() { Network.SendToScene("OnApplicationQuit", null); }

        /// <summary>
        /// Another copy of the game starts on this machine and the host drives it from now on: the scene is
        /// emptied and Network starts unconnected, while the servers the earlier copies started keep
        /// listening and stay registered with the master server.
        /// </summary>
        public static void RunAnotherInstance()
        {
            foreach (GameObject go in s_gameObjects.ToArray()) {
                if (go.transform._parent == null) {
                    DestroyNow(go);
                }
            }
            Network.s_peer = new Network.Peer();
        }

        static partial void ResetNetwork()
        {
            Network.Reset();
            MasterServer.Reset();
        }
    }
}
