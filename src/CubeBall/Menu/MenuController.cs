/*
 * Keeps one of the three menu panels active and tracks it in _currentMenu. A client connection
 * reported by the lobby manager opens the game options menu. A disconnect or going back returns to
 * the main menu and shuts down the server, the client and the discovery broadcast. Listeners are
 * attached in Start and detached in OnDestroy, and both steps are skipped when no lobby manager
 * exists.
 */
using CubeBall.NetworkMatch;
using UnityEngine;
using UnityEngine.Networking;

namespace CubeBall.Menu
{
	public class MenuController : MonoBehaviour
	{
		public GameObject MainMenu;
		public GameObject SelectServerMenu;
		public GameObject GameOptionsMenu;

		private GameObject _currentMenu;

		void Start()
		{
			MainMenu.SetActive(true);
			SelectServerMenu.SetActive(false);
			GameOptionsMenu.SetActive(false);

			_currentMenu = MainMenu;

			var manager = CustomNetworkLobbyManager.Instance;
			if (manager == null) return;

			manager.OnLobbyClientConnected.AddListener(OnClientConnect);
			manager.OnLobbyClientDisconnected.AddListener(OnDisconnect);
		}

		void OnDestroy()
		{
			// The manager outlives the menu scene, so the listeners added in Start are removed here.
			var manager = CustomNetworkLobbyManager.Instance;
			if (manager == null) return;

			manager.OnLobbyClientConnected.RemoveListener(OnClientConnect);
			manager.OnLobbyClientDisconnected.RemoveListener(OnDisconnect);
		}

		public void OnClientConnect()
		{
			ChangeMenu(GameOptionsMenu);
		}

		public void OnDisconnect()
		{
			ResetMenu();
		}

		public void OnBackToMainMenu()
		{
			ResetMenu();
		}

		private void ResetMenu()
		{
			ChangeMenu(MainMenu);
			// As in Start, without a lobby manager there is nothing to stop.
			if (CustomNetworkLobbyManager.Instance == null) return;
			CustomNetworkLobbyManager.Instance.StopServer();
			CustomNetworkLobbyManager.Instance.StopClient();
			AutoconnectNetworkDiscovery.Instance.StopBroadcast();
		}

		public void ChangeMenu(GameObject menu)
		{
			// The new panel is activated after the old one is hidden, so passing the current menu
			// leaves it active.
			if (_currentMenu != null)
			{
				_currentMenu.SetActive(false);
			}

			_currentMenu = menu;
			_currentMenu.SetActive(true);
		}
	}
}
