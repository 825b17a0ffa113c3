/*
 * Lets the player type a server IPv4 address on an on-screen keypad and connect to it, while LAN
 * discovery runs in the background. Each edit revalidates the text and enables the connect button
 * only for a well-formed address. A successful connect stores the address in PlayerPrefs, and it
 * is shown again the next time.
 */
using CubeBall.NetworkMatch;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace CubeBall.Menu
{
	public class SelectServerMenuController : MonoBehaviour
	{
		private const string SERVER_IP_PREF_KEY = "ServerIp";
		private const string SERVER_IP_PREF_DEFAULT_VALUE = "";

		public Text IPAddressText;
		public Button ConnectButton;

		public string ServerIp
		{
			get { return PlayerPrefs.GetString(SERVER_IP_PREF_KEY, SERVER_IP_PREF_DEFAULT_VALUE); }
			set { PlayerPrefs.SetString(SERVER_IP_PREF_KEY, value); }
		}

		private static readonly System.Text.RegularExpressions.Regex IP_REGEX = new System.Text.RegularExpressions.Regex(@"^(?:(?:0?0?\d|0?[1-9]\d|1\d\d|2[0-5][0-5]|2[0-4]\d)\.){3}(?:0?0?\d|0?[1-9]\d|1\d\d|2[0-5][0-5]|2[0-4]\d)$");

		private void OnEnable()
		{
			// Discovery is restarted as a listener each time this menu is shown, and a received
			// broadcast connects automatically.
			var autoconnect = NetworkManager.singleton.GetComponent<AutoconnectNetworkDiscovery>();
			autoconnect.Initialize();
			autoconnect.StartAsClient();
		}

		void Start()
		{
			ApplyServerIpPref();
		}

		private void ApplyServerIpPref()
		{
			IPAddressText.text = ServerIp;

			CheckIPValidity(ServerIp);
		}

		public void BackscapeButtonClicked()
		{
			if (IPAddressText.text.Length > 0)
			{
				IPAddressText.text = IPAddressText.text.Substring(0, IPAddressText.text.Length - 1);
			}

			CheckIPValidity(IPAddressText.text);
		}

		public void KeyboardButtonClicked(string key)
		{
			IPAddressText.text += key;

			CheckIPValidity(IPAddressText.text);
		}

		public void ConnectButtonClicked()
		{
			var ip = IPAddressText.text;

			if (!CheckIPValidity(ip)) return;
			ServerIp = ip;

			NetworkManager.singleton.networkAddress = ip;
			NetworkManager.singleton.StartClient();
		}

		public bool CheckIPValidity(string ip)
		{
			ConnectButton.interactable = IP_REGEX.Match(ip).Success;

			return ConnectButton.interactable;
		}
	}
}
