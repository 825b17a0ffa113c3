using CubeBall.Menu;
using CubeBall.Tools;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

namespace CubeBall.NetworkMatch
{
	/// <summary>
	/// Controls the behavior of the game option menu for each player.
	/// </summary>
	public class LobbyPlayerController : NetworkBehaviour
	{
		public static LobbyPlayerController LocalLobbyPlayerInstance = null;

		GameOptionsMenuController _gameOptionsMenuController = null;
		public GameOptionsMenuController GameOptionsMenuController
		{
			get
			{
				// Only a found controller is cached. While "Menus" is missing this returns null
				// and searches again on the next access.
				if (_gameOptionsMenuController != null)
					return _gameOptionsMenuController;
				GameObject MenusObject = GameObject.Find("Menus");
				if (MenusObject != null)
					_gameOptionsMenuController = MenusObject.GetComponentInChildren<GameOptionsMenuController>();
				return _gameOptionsMenuController;
			}
		}

		private void Start()
		{
			// Only the owning client registers itself and asks for a face, so each player is
			// assigned once and not once per client.
			if (!isLocalPlayer)
				return;
			// Set only for the local player and never cleared here.
			LocalLobbyPlayerInstance = this;
            CmdInitPlayer();
		}

		[Command]
		public void CmdInitPlayer()
		{
			// Will try to add the player to the first free face.
			CustomNetworkLobbyManager.Instance.AssignPlayerToFirstAvailableFace(GetComponent<NetworkLobbyPlayer>());
		}

		[Command]
		public void CmdToggleFace(Constants.Face face)
		{
			// Commands run on the server, so the lobby manager is changed server side and clients
			// learn the result only through the RPCs below.
			StartCoroutine(ActionCoroutine(() =>
			{
				// We save the slot (playerId) into the parameters, this way we can easily find which player to put on
				// which face.
				CustomNetworkLobbyManager.Instance.ToggleFace(face, GetComponent<NetworkLobbyPlayer>().slot);
			}));
		}

		[Command]
		public void CmdToggleSpectatorMode()
		{
			StartCoroutine(ActionCoroutine(() =>
			{
				// The lobby slot is the player id the manager uses to find this player.
				byte playerId = GetComponent<NetworkLobbyPlayer>().slot;
				CustomNetworkLobbyManager.Instance.ToggleSpectatorMode(playerId);
			}));
		}

		[Command]
		public void CmdToggleResetBall(bool toggleIsOn)
		{
			StartCoroutine(ActionCoroutine(() =>
			{
				CustomNetworkLobbyManager.Instance.ToggleResetBall(toggleIsOn);
			}));
		}

		[Command]
		public void CmdToggleMultiBall(bool toggleIsOn)
		{
			StartCoroutine(ActionCoroutine(() =>
			{
				CustomNetworkLobbyManager.Instance.ToggleMultiBall(toggleIsOn);
			}));
		}

		[Command]
		public void CmdToggleAccelerateBall(bool isOn)
		{
			StartCoroutine(ActionCoroutine(() =>
			{
				CustomNetworkLobbyManager.Instance.ToggleAccelerateBall(isOn);
			}));
		}

		[Command]
		public void CmdChangeArenaType()
		{
			StartCoroutine(ActionCoroutine(() =>
			{
				CustomNetworkLobbyManager.Instance.ToggleArenaId();
			}));
		}

		[Command]
		public void CmdChangeBallSpeed(float newSpeed)
		{
			StartCoroutine(ActionCoroutine(() =>
			{
				CustomNetworkLobbyManager.Instance.ChangeBallSpeed(newSpeed);
			}));
		}

		[Command]
		/// <summary>
		/// Updates the options on the clients when a new player connects.
		/// Only called server side.
		/// </summary>
		public void CmdUpdateGameOptionsOnClients()
		{
			StartCoroutine(ActionCoroutine(() =>
			{
				CustomNetworkLobbyManager.Instance.UpdateGameOptionsOnClients();
			}));
		}

		[ClientRpc]
		/// <summary>
		/// Changes the face assignments for each player.
		/// </summary>
		/// <param name="playerTextPerFace"></param>
		public void RpcPlayerPerFaceChanged(String[] playerTextPerFace)
		{
			// Every client receives this RPC on each player's copy, so only the local player's
			// copy writes to the menu; otherwise the menu would be set once per player. It is
			// skipped while the menu is not found.
			if (!isLocalPlayer || GameOptionsMenuController == null)
				return;
			GameOptionsMenuController.FacesButtonsTexts = playerTextPerFace;
		}

		[ClientRpc]
		/// <summary>
		/// Changes the value of the ResetBallToggle.
		/// </summary>
		/// <param name="resetBall"></param>
		public void RpcResetBallChanged(bool resetBall)
		{
			// The same guard keeps each option RPC from writing the menu once per player object.
			if (!isLocalPlayer || GameOptionsMenuController == null)
				return;
			GameOptionsMenuController.ResetBallToggleIsOn = resetBall;
		}

		[ClientRpc]
		/// <summary>
		/// Changes the value of the MultiBallToggle.
		/// </summary>
		/// <param name="multiBall"></param>
		public void RpcMultiBallChanged(bool multiBall)
		{
			if (!isLocalPlayer || GameOptionsMenuController == null)
				return;
			GameOptionsMenuController.MultiBallToggleIsOn = multiBall;
		}

		[ClientRpc]
		/// <summary>
		/// Changes the value of the ArenaType slider.
		/// </summary>
		/// <param name="arenaId"></param>
		public void RpcArenaIdChanged(int arenaId)
		{
			if (!isLocalPlayer || GameOptionsMenuController == null)
				return;
			GameOptionsMenuController.ArenaId = arenaId;
		}

		[ClientRpc]
		public void RpcBallSpeedChanged(float ballSpeed)
		{
			if (!isLocalPlayer || GameOptionsMenuController == null)
				return;
			GameOptionsMenuController.BallSpeed = ballSpeed;
		}

		[ClientRpc]
		public void RpcAccelerateBallChanged(bool accelerateBall)
		{
			if (!isLocalPlayer || GameOptionsMenuController == null)
				return;
			GameOptionsMenuController.AccelerateBallIsOn = accelerateBall;
		}

		/// <summary>
		/// StartCoroutine runs the body up to the first yield at once, so the action still runs
		/// inside the command call. The yield is only what makes this an iterator.
		/// </summary>
		IEnumerator ActionCoroutine(Action action)
		{
			action.Invoke();
			yield return 0; // Needed in order not to break the team assignation.
		}
	}
}
