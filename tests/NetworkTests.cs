/*
 * Runs the network lobby through its buttons: starting a server, registering it, spawning players,
 * joining from a second instance and quitting. Host clicks labels, reads logs and starts the other
 * instance. Lobby builds the manager inactive, sets its private fields and only then activates it,
 * so the manager starts with its settings in place.
 */
using UnityEngine;
using Xunit;

public class NetworkTests
{
    public NetworkTests() { Host.Reset(); }

    private static void Lobby(bool dedicated)
    {
        GameObject spawn = new GameObject("Spawn");
        spawn.transform.position = new Vector3(1f, 0f, 2f);
        GameObject go = new GameObject("Lobby");
        go.SetActive(false);
        FPSNetworkManager lobby = go.AddComponent<FPSNetworkManager>();
        go.AddComponent<FPSServerManager>();
        Host.SetField(lobby, "_isDedicatedServer", dedicated);
        Host.SetField(lobby, "_playerPrefab", Host.CreatePrefab("Player"));
        Host.SetField(lobby, "_spawnPoint", spawn.transform);
        go.SetActive(true);
        Host.Step();
    }

    private static void Click(string label)
    {
        // Each click is followed by a step, so its effects exist before the asserts.
        Host.Click(label);
        Host.Step();
    }

    [Fact]
    public void StartedServerIsRegisteredSpawnsTheHostAndIsListedAndJoinedFromAnotherCopy()
    {
        Lobby(false);
        Click("Start Server");

        Assert.True(Network.isServer);
        Assert.Contains("Registered Server!", Host.Logs);
        FPSServerInput hostPlayer = Object.FindObjectOfType<FPSServerInput>();
        Assert.NotNull(hostPlayer.GetComponent<FPSClientInput>());
        // The host's own player spawns at the spawn point (1, 0, 2) with both server and client
        // input.
        Assert.Equal(new Vector3(1f, 0f, 2f), hostPlayer.transform.position);

        Host.RunAnotherInstance();
        Lobby(false);
        Click("Refresh Hosts");
        // One extra step lets the host list arrive before its count is logged.
        Host.Step();
        Assert.Contains("Host Count: 1", Host.Logs);
        Click("FPS Network Example");

        Assert.True(Network.isClient);
        Assert.False(Network.isServer);
        // The joining copy becomes player 1, and its player carries client input only.
        Assert.Equal("1", Network.player.ToString());
        Assert.Contains("Adding Client Input", Host.Logs);
        FPSClientInput clientPlayer = Object.FindObjectOfType<FPSClientInput>();
        Assert.Null(clientPlayer.GetComponent<FPSServerInput>());
        Assert.Equal(new Vector3(1f, 0f, 2f), clientPlayer.transform.position);
    }

    [Fact]
    public void DedicatedServerSpawnsNoPlayerAndQuittingUnregistersIt()
    {
        Lobby(true);
        Click("Start Server");
        Assert.Contains("Is Dedicated Server!", Host.Logs);
        Assert.Null(Object.FindObjectOfType<FPSClientInput>());

        Host.Quit();
        MasterServer.RequestHostList("FPS_NetworkExample");
        Assert.False(Network.isServer);
        Assert.Empty(MasterServer.PollHostList());
    }

    [Fact]
    public void ServerOnAPortInUseIsNeitherStartedNorRegistered()
    {
        Lobby(true);
        Click("Start Server");
        // A second copy tries to start a server while the first is still running; it must fail and
        // log no second registration.
        Host.RunAnotherInstance();
        Lobby(false);
        Click("Start Server");

        Assert.False(Network.isServer);
        Assert.Single(Host.Logs, "Registered Server!");
        Assert.Null(Object.FindObjectOfType<FPSServerInput>());
    }
}
