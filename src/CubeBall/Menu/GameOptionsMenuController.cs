/*
 * Drives the lobby's game options screen. User actions on its buttons, toggles and slider are sent
 * to the local lobby player as commands, while the public setters let other code push settings
 * back into the widgets. Each setter returns early on an unchanged value and mutes the widget's
 * first persistent listener during the assignment, so a value set from code does not call that
 * listener. The face buttons show the face name in bold above a player string, and only entries
 * that changed are redrawn.
 */
using CubeBall.NetworkMatch;
using CubeBall.Tools;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace CubeBall.Menu
{
	public class GameOptionsMenuController : MonoBehaviour
	{
		private const string FACE_BUTTON_TEXT_FORMAT = "<b>{0}</b>\n{1}";

		public Button LeftButton;
		public Button RightButton;
		public Button TopButton;
		public Button BottomButton;
		public Button BackButton;
		public Button FrontButton;

		private int _arenaId;

		private Text[] _buttonTextPerFace;

		private string[] _oldPlayerStringPerFace;

		public Text ServerIPText;
		public Toggle ResetBallToggle;
		public Toggle MultiBallToggle;
		public Toggle AccelerateBallToggle;
		public Button ArenaTypeButton;
		public Slider BallSpeedSlider;
		public Text BallSpeedValueText;

		void Start()
		{
			// The index order here (right, left, top, bottom, front, back) is the order that
			// FacesButtonsTexts pairs with Constants.FacesNames[i].
			_buttonTextPerFace = new Text[]
			{
				RightButton.GetComponentInChildren<Text>(),
				LeftButton.GetComponentInChildren<Text>(),
				TopButton.GetComponentInChildren<Text>(),
				BottomButton.GetComponentInChildren<Text>(),
				FrontButton.GetComponentInChildren<Text>(),
				BackButton.GetComponentInChildren<Text>()
			};
		}

		void OnEnable()
		{
			// On the host the shown address is this machine's first IPv4 address; otherwise it is
			// the lobby manager's network address.
			ServerIPText.text = string.Format("Server IP: {0}",
				IsGameServer() ? GetLocalIPAddress() : CustomNetworkLobbyManager.Instance.networkAddress);
		}

		private static string GetLocalIPAddress()
		{
			// Takes the first IPv4 entry of this host's DNS record, or "unknown" if there is none.
			var host = Dns.GetHostEntry(Dns.GetHostName());
			var localAddress = host.AddressList.FirstOrDefault(ip => ip.AddressFamily == AddressFamily.InterNetwork);
			return localAddress == null ? "unknown" : localAddress.ToString();
		}

		public static bool IsGameServer()
		{
			var networkAddress = CustomNetworkLobbyManager.Instance.networkAddress;
			// A loopback address means this instance hosts the match; every other address counts
			// as a client.
			return networkAddress == "localhost" || networkAddress == "127.0.0.1";
		}

		public float BallSpeed
		{
			get { return BallSpeedSlider.value; }
			set
			{
				if (BallSpeedSlider.value == value) return;
				BallSpeedSlider.onValueChanged.SetPersistentListenerState(0, UnityEventCallState.Off);
				BallSpeedSlider.value = value;
				BallSpeedSlider.onValueChanged.SetPersistentListenerState(0, UnityEventCallState.RuntimeOnly);
				// The label is written here as well, because the listener was muted during the
				// assignment; for example, 2 shows as "2.0".
				BallSpeedValueText.text = value.ToString("F1");
			}
		}

		public int ArenaId
		{
			get { return _arenaId; }
			set
			{
				// Only the two known arena types are accepted; any other value leaves ArenaId and
				// the button label unchanged.
				switch (value)
				{
					case Constants.ARENA_TYPE_SMALL:
						_arenaId = value;
						ArenaTypeButton.GetComponentInChildren<Text>().text = "Small";
						break;

					case Constants.ARENA_TYPE_BIG:
						_arenaId = value;
						ArenaTypeButton.GetComponentInChildren<Text>().text = "Big";
						break;
				}
			}
		}

		public bool AccelerateBallIsOn
		{
			get { return AccelerateBallToggle.isOn; }
			set
			{
				if (AccelerateBallToggle.isOn == value) return;
				AccelerateBallToggle.onValueChanged.SetPersistentListenerState(0, UnityEventCallState.Off);
				AccelerateBallToggle.isOn = value;
				AccelerateBallToggle.onValueChanged.SetPersistentListenerState(0, UnityEventCallState.RuntimeOnly);
			}
		}

		public bool MultiBallToggleIsOn
		{
			get { return MultiBallToggle.isOn; }
			set
			{
				if (MultiBallToggle.isOn == value) return;
				MultiBallToggle.onValueChanged.SetPersistentListenerState(0, UnityEventCallState.Off);
				MultiBallToggle.isOn = value;
				MultiBallToggle.onValueChanged.SetPersistentListenerState(0, UnityEventCallState.RuntimeOnly);
			}
		}

		public bool ResetBallToggleIsOn
		{
			get { return ResetBallToggle.isOn; }
			set
			{
				if (ResetBallToggle.isOn == value) return;
				ResetBallToggle.onValueChanged.SetPersistentListenerState(0, UnityEventCallState.Off);
				ResetBallToggle.isOn = value;
				ResetBallToggle.onValueChanged.SetPersistentListenerState(0, UnityEventCallState.RuntimeOnly);
			}
		}

		public string[] FacesButtonsTexts
		{
			// Returns the formatted button texts, not the raw player strings passed to the setter.
			get { return _buttonTextPerFace.Select(b => b.text).ToArray(); }
			set
			{
				// Assumes value has at most six entries and, after the first call, no more entries
				// than the previous array.
				for (int i = 0; i < value.Length; i++)
				{
					// The first call draws every button; later calls redraw only the entries whose
					// player string changed. For example, going from {"A","B",...} to
					// {"A","C",...} rewrites only button 1.
					if (_oldPlayerStringPerFace == null || _oldPlayerStringPerFace[i] != value[i])
					{
						_buttonTextPerFace[i].text = string.Format(FACE_BUTTON_TEXT_FORMAT, Constants.FacesNames[i], value[i]);
					}
				}

				// The array itself is kept, not a copy, so changing it afterwards alters the next
				// comparison.
				_oldPlayerStringPerFace = value;
			}
		}

		public void FaceButtonClicked(int face)
		{
			LobbyPlayerController.LocalLobbyPlayerInstance.CmdToggleFace((Constants.Face)face);
		}

		public void StartButton()
		{

			LobbyPlayerController.LocalLobbyPlayerInstance.GetComponent<NetworkLobbyPlayer>().SendReadyToBeginMessage();
		}

		public void SpectatorButtonClicked()
		{
			LobbyPlayerController.LocalLobbyPlayerInstance.CmdToggleSpectatorMode();
		}

		public void ResetBallToggleChanged()
		{
			LobbyPlayerController.LocalLobbyPlayerInstance.CmdToggleResetBall(ResetBallToggle.isOn);
		}

		public void MultiBallToggleChanged()
		{
			LobbyPlayerController.LocalLobbyPlayerInstance.CmdToggleMultiBall(MultiBallToggle.isOn);
		}

		public void ArenaButtonClicked()
		{
			LobbyPlayerController.LocalLobbyPlayerInstance.CmdChangeArenaType();
		}

		public void BallSpeedSliderValueChanged()
		{
			BallSpeedValueText.text = BallSpeedSlider.value.ToString("F1");
			// The label is updated locally, and the new speed is sent to the lobby player as a
			// command.
			LobbyPlayerController.LocalLobbyPlayerInstance.CmdChangeBallSpeed(BallSpeedSlider.value);
		}

		public void AccelerateBallToggleChanged()
		{
			LobbyPlayerController.LocalLobbyPlayerInstance.CmdToggleAccelerateBall(AccelerateBallToggle.isOn);
		}
	}
}
