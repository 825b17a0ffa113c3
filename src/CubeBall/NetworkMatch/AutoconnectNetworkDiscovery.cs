/*
 * Listens for LAN broadcasts, connects the client to the first sender heard and then stops
 * listening; Start publishes the instance statically.
 */
using UnityEngine.Networking;

namespace CubeBall.NetworkMatch
{
	public class AutoconnectNetworkDiscovery : NetworkDiscovery
	{
		public static AutoconnectNetworkDiscovery Instance;

		void Start()
		{
			Instance = this;
		}

		public override void OnReceivedBroadcast(string fromAddress, string data)
		{
			NetworkManager.singleton.networkAddress = fromAddress;
			NetworkManager.singleton.StartClient();
			StopBroadcast();
		}
	}
}
