/*
 * Offers a lobby through immediate-mode GUI buttons: starting a server initializes Unity's legacy
 * network and registers it with the master server under _gameName, while refreshing requests that
 * game's host list. Update polls for the list until hosts arrive, and OnGUI then shows them as
 * connect buttons. Once a server initializes or a client connects, Unity's network callbacks ask a
 * sibling FPSServerManager to spawn the local player, except on a dedicated server. _connected
 * records a successful server start so that quitting can unregister and disconnect.
 */
using UnityEngine;

public class FPSNetworkManager : MonoBehaviour {
	[SerializeField] private string _gameName = "FPS_NetworkExample";
	[SerializeField] private string _hostGameName = "FPS Network Example";
	[SerializeField] private string _hostGameDescription = "The Example FPS Network Game";
	[SerializeField] private bool _limitFrameRate;
	[SerializeField] private int _serverFrameRate = 60;
	[SerializeField] private bool _isDedicatedServer = true;
	[SerializeField] private int _maxConnections = 8;
	[SerializeField] private int _listenPort = 25000;
	[SerializeField] private GameObject _playerPrefab;
	[SerializeField] private Transform _spawnPoint;

	private HostData[] _hostData;

	private bool _connected;
	private bool _refreshing;

	/// <summary>
	/// Button metrics all scale with the screen width; at a width of 1000 the Start Server button
	/// sits at (50, 50) and is 100 by 100.
	/// </summary>
	private float _btnX = Screen.width * 0.05f;
	private float _btnY = Screen.width * 0.05f;
	private float _btnWidth = Screen.width * 0.1f;
	private float _btnHeight = Screen.width * 0.1f;

	private void StartServer()
	{
		if (_limitFrameRate)
        {
			Application.targetFrameRate = _serverFrameRate;
		}

		// NAT punchthrough is requested only when the machine has no public address.
		bool useNat = !Network.HavePublicAddress();

		NetworkConnectionError error = Network.InitializeServer(_maxConnections, _listenPort, useNat);

		if (error == NetworkConnectionError.NoError)
        {
			MasterServer.RegisterHost(_gameName, _hostGameName, _hostGameDescription);

			_connected = true;
		}
	}

	private void RefreshHosts()
	{
		// The request is answered asynchronously; Update polls for the result while _refreshing is
		// set.
		MasterServer.RequestHostList(_gameName);
		_refreshing = true;
	}

	public void SpawnPlayer()
	{
		GameObject player = Network.Instantiate(_playerPrefab, _spawnPoint.position, Quaternion.identity, 0) as GameObject;

		// A client's player gets only client input, while a server's player gets both server and
		// client input.
		if (Network.isClient)
        {
			Debug.Log("Adding Client Input");
			player.AddComponent<FPSClientInput>();
		}
		else if (Network.isServer)
        {
			Debug.Log("Adding Server Input");
			player.AddComponent<FPSServerInput>();
			player.AddComponent<FPSClientInput>();
		}
	}

	private void Update()
	{
		if (_refreshing)
        {
			HostData[] data = MasterServer.PollHostList();

			// An empty poll leaves _refreshing set, so polling goes on every frame until at least
			// one host is listed.
			if (data.Length > 0)
            {
				Debug.Log("Host Count: " + data.Length);

				_hostData = data;

				_refreshing = false;
			}
		}
	}

	private void OnServerInitialized()
	{
		Debug.Log("Server has Initialized!");

		// Is Server and not a Dedicated Server
		if (Network.isServer && !_isDedicatedServer)
        {
			GetComponent<FPSServerManager>().Spawn(Network.player);
		}
		else
        {
			Debug.Log("Is Dedicated Server!");
		}
	}

	private void OnConnectedToServer()
	{
		GetComponent<FPSServerManager>().Spawn(Network.player);
	}

	private void OnMasterServerEvent(MasterServerEvent mse)
	{
		if (mse == MasterServerEvent.RegistrationSucceeded)
        {
			Debug.Log("Registered Server!");
		}
	}

	private void OnApplicationQuit()
	{
		if (_connected)
        {
			if (Network.isServer)
				MasterServer.UnregisterHost();

			Network.Disconnect();
		}
	}

	private void OnGUI()
	{
		// The lobby buttons disappear as soon as this peer is a client or a server.
		if (Network.isClient || Network.isServer)
			return;

		if (GUI.Button(new Rect(_btnX, _btnY, _btnWidth, _btnHeight), "Start Server"))
		{
			Debug.Log("Starting Server");
			StartServer();
		}

		if (GUI.Button(new Rect(_btnX, _btnY * 1.2f + _btnHeight, _btnWidth, _btnHeight), "Refresh Hosts"))
		{
			Debug.Log("Refreshing Host");
			RefreshHosts();
		}

		if (_hostData != null && _hostData.Length > 0)
		{
			for (int i = 0; i < _hostData.Length; i++)
			{
				// Hosts stack in a column to the right of the lobby buttons, one button height
				// apart: at a width of 1000, host i sits at x 200 and y 60 + 100 i, and is three
				// buttons wide.
				if (GUI.Button(new Rect(_btnX * 2 + _btnWidth, _btnY * 1.2f + _btnHeight * i, _btnWidth * 3, _btnHeight), _hostData[i].gameName))
				{
					Network.Connect(_hostData[i]);
					break;
				}
			}
		}
	}
}
