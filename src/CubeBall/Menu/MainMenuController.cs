/*
 * Runs the main menu: it starts hosting, opens the server list, loads the tutorial and switches VR
 * mode on or off. The VR choice is stored in PlayerPrefs as 0 or 1 under "VrMode", read back on
 * every access, and reapplied at Start and on each change.
 */
using CubeBall.NetworkMatch;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace CubeBall.Menu
{
	public class MainMenuController : MonoBehaviour
	{
		private const string VR_MODE_PREF_KEY = "VrMode";
		private const bool VR_MODE_PREF_DEFAULT_VALUE = false;

		public Text ToggleVrButtonText;
		public MenuController MenuController;

		public bool VrMode
		{
			// With no saved value the default false is used, stored as 0.
			get { return System.Convert.ToBoolean(PlayerPrefs.GetInt(VR_MODE_PREF_KEY, System.Convert.ToInt32(VR_MODE_PREF_DEFAULT_VALUE))); }
			set
			{
				PlayerPrefs.SetInt(VR_MODE_PREF_KEY, System.Convert.ToInt32(value));
				ApplyVrModePref();
			}
		}

		public void ToggleVRButtonClicked()
		{
			VrMode = !VrMode;
		}

		public void ApplyVrModePref()
		{
			if (VrMode) EnableVr();
			else DisableVr();
		}

		void Start()
		{
			ApplyVrModePref();
		}

		public void TutorialButtonClicked()
		{
			SceneManager.LoadScene("TutorialScene");
		}

		public void HostGameButtonClicked()
		{
			CustomNetworkLobbyManager.Instance.StartHost();
		}

		public void JoinGameButtonClicked()
		{
			MenuController.ChangeMenu(MenuController.SelectServerMenu);
		}

		private void DisableVr()
		{
			GvrViewer.Instance.VRModeEnabled = false;
			Camera.main.GetComponent<GvrHead>().trackRotation = false;

			Camera.main.GetComponentInChildren<GvrReticle>().gameObject.SetActive(false);
			// With head tracking off, the camera is reset to the identity rotation.
			Camera.main.transform.rotation = Quaternion.identity;
			EventSystem.current.GetComponent<GazeInputModule>().enabled = false;
			ToggleVrButtonText.text = "Enable VR";
		}

		private void EnableVr()
		{
			GvrViewer.Instance.VRModeEnabled = true;
			Camera.main.GetComponent<GvrHead>().trackRotation = true;

			// includeInactive is needed because DisableVr deactivates the reticle object, which a
			// plain search would then miss.
			Camera.main.GetComponentInChildren<GvrReticle>(true).gameObject.SetActive(true);
			EventSystem.current.GetComponent<GazeInputModule>().enabled = true;
			ToggleVrButtonText.text = "Disable VR";
		}
	}
}
