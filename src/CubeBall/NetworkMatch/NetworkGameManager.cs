/*
 * Runs a match on the server and mirrors it to clients through RPCs. StartMatchCoroutine waits for
 * every occupied lobby slot to report ready, builds a score for each occupied face, spawns and
 * subscribes to the balls, then runs a countdown before the balls move. Pad hits record which
 * player last touched each ball. A face hit counts a miss and gives a point to that last toucher
 * when the face is another's, and reaching ScoreToWin ends the match and later returns everyone to
 * the lobby. _scorePerFace is indexed by face id, and _lastPlayerTouched follows the order of
 * BallController.Balls.
 */
using CubeBall.Game;
using CubeBall.Tools;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace CubeBall.NetworkMatch {
	public class NetworkGameManager : NetworkBehaviour {
		/// <summary>
		/// Assigned in Start, so it holds whichever instance started most recently.
		/// </summary>
		public static NetworkGameManager Instance;

		public GameObject BallPrefab;
		public Text MiddleText;

		public int SecondsBeforeStart = 5;
		public int SecondsBeforeReturnToLobby = 20;
		public int ScoreToWin = 5;

		/// <summary>
		/// Faces with no player keep a null entry, and every loop over this array skips those.
		/// </summary>
		private readonly PlayerScore[] _scorePerFace = new PlayerScore[Constants.NB_FACES];
		/// <summary>
		/// Entry i is the pad that last hit BallController.Balls[i]; it is cleared at the start of
		/// each round.
		/// </summary>
		private GameObject[] _lastPlayerTouched;
		/// <summary>
		/// Raised by SetClientReady and compared in WaitClientsAreReady against the number of
		/// non-null lobby slots.
		/// </summary>
		private int _readyClientsCount;

		#region server
		[Server]
		public void SetClientReady() {
			_readyClientsCount++;
		}

		public void ExitMatch() {
			CustomNetworkLobbyManager.Instance.StopClient();

			if (isServer) {
				CustomNetworkLobbyManager.Instance.StopServer();
			}
		}

		private void Start() {
			Instance = this;

			if (isServer) {
				StartCoroutine(StartMatchCoroutine());
			}
		}

		[Server]
		private IEnumerator InitBallsCoroutine() {
			// With MultiBall the two balls start at opposite corners around the centre; otherwise
			// one ball starts at the origin.
			var balls = CustomNetworkLobbyManager.Instance.MultiBall ? new[] {
				Instantiate(BallPrefab, new Vector3(-0.5f, -0.5f, -0.5f), Quaternion.identity),
				Instantiate(BallPrefab, new Vector3(0.5f, 0.5f, 0.5f), Quaternion.identity)
			} : new[] {
				Instantiate(BallPrefab, Vector3.zero, Quaternion.identity)
			};

			balls.ForEach(NetworkServer.Spawn);
			_lastPlayerTouched = new GameObject[balls.Length];
			// Handlers are only attached once every spawned ball has registered in
			// BallController.Balls, so no ball is left without them.
			yield return new WaitUntil(() => BallController.Balls.Count == balls.Length);
			BallController.Balls.ForEach(b => {
				b.CollidedWithFace += OnBallCollisionWithFace;
				b.CollidedWithPad += OnBallCollisionWithPad;
			});

			// Sets the speed on the server's balls and sends the same value to clients.
			UpdateBallsSpeed(CustomNetworkLobbyManager.Instance.BallSpeed);
		}

		[Server]
		private void InitPlayerScores() {
			var players = CustomNetworkLobbyManager.Instance.PlayerPerFace;
			for (var i = 0; i < Constants.NB_FACES; i++) {
				var playerSlotId = players[i];
				if (playerSlotId == Constants.FACE_EMPTY) {
					continue;
				}

				var playerScore = new PlayerScore {
					Points = 0,
					Missed = 0,
					Touched = 0
				};

				// A C# for loop shares one i across iterations, so without this copy every closure
				// would report the final value, NB_FACES.
				var thisFaceId = i;
				playerScore.PointsChanged += (score, missed, touched) => {
					RpcScoreChanged(thisFaceId, score, missed, touched);
				};

				_scorePerFace[i] = playerScore;
			}

			UpdateAllScoreDisplays();
		}

		[Server]
		private IEnumerator WaitThenStartRoundCoroutine() {
			// A fresh array means a goal soon after a restart is not credited to a pad from the
			// previous round.
			_lastPlayerTouched = new GameObject[BallController.Balls.Count];

			BallController.Balls.ForEach(b => b.CenterStopBall());

			UpdateAllScoreDisplays();

			// With SecondsBeforeStart at 5, clients see 5, 4, 3, 2, 1 one second apart before the
			// text is cleared.
			var seconds = SecondsBeforeStart;
			while (seconds > 0) {
				RpcUpdateMiddleText(seconds.ToString());
				yield return new WaitForSeconds(1);
				seconds--;
			}

			RpcUpdateMiddleText(string.Empty);

			BallController.Balls.ForEach(b => b.StartBallMovement());
		}

		[Server]
		private IEnumerator StartMatchCoroutine() {
			// Scores must exist before the collision handlers are attached, since those handlers
			// read _scorePerFace.
			yield return WaitClientsAreReady();

			InitPlayerScores();

			yield return InitBallsCoroutine();

			yield return WaitThenStartRoundCoroutine();
		}

		[Server]
		private IEnumerator MatchFinishedCoroutine(int winnerFaceId) {
			// Stopping the balls prevents further collisions while the results are shown.
			BallController.Balls.ForEach(b => b.CenterStopBall());

			for (var faceId = 0; faceId < Constants.NB_FACES; faceId++) {
				var playerScore = _scorePerFace[faceId];
				if (playerScore == null) {
					continue;
				}

				var isWinner = faceId == winnerFaceId;
				RpcMatchFinished(faceId, playerScore.Points, playerScore.Missed, playerScore.Touched, isWinner);
			}

			yield return new WaitForSeconds(SecondsBeforeReturnToLobby);

			CustomNetworkLobbyManager.Instance.SendReturnToLobby();
		}

		[Server]
		private IEnumerator WaitClientsAreReady() {
			var clientsNeeded = CustomNetworkLobbyManager.Instance.lobbySlots.Count(s => s != null);
			yield return new WaitUntil(() => _readyClientsCount >= clientsNeeded);
		}

		[Server]
		private void OnBallCollisionWithFace(BallController ball, ContactPoint contact, Collision col) {
			RpcExplosion(contact.point, contact.otherCollider.transform.rotation, false);

			var faceObject = col.gameObject;
			var faceScore = GetScoreForFaceObject(faceObject);
			// A face without a player also returns before acceleration and round reset.
			if (faceScore == null) {
				return;
			}

			faceScore.Missed++;

			var ballIndex = BallController.Balls.FindIndex(b => b == ball);

			// Example: a pad on face 1 hit the ball last and the ball then hits face 2. Face 2
			// gets a miss and face 1 gets a point; a hit on face 1's own side only counts the
			// miss.
			if (_lastPlayerTouched[ballIndex]) {
				var faceId = GetPlayerFaceId(_lastPlayerTouched[ballIndex]);
				var objectFaceId = GetFaceObjectId(faceObject);
				if (faceId != objectFaceId) {
					var playerScore = GetScoreForPlayer(_lastPlayerTouched[ballIndex]);
					playerScore.Points++;
					// With ScoreToWin at 5, the fifth point ends the match and skips acceleration
					// and the round reset.
					if (playerScore.Points >= ScoreToWin) {
						StartCoroutine(MatchFinishedCoroutine(faceId));
						return;
					}
				}
			}

			if (CustomNetworkLobbyManager.Instance.AccelerateBall) {
				AccelerateBall(ball);
			}

			if (CustomNetworkLobbyManager.Instance.ResetBall) {
				// Started without waiting for it, so the handler returns while the countdown runs.
				StartCoroutine(WaitThenStartRoundCoroutine());
			}
		}

		[Server]
		private void OnBallCollisionWithPad(BallController ball, ContactPoint contact, Collision col) {
			RpcExplosion(contact.point, contact.otherCollider.transform.rotation, true);

			var player = col.gameObject;
			var playerScore = GetScoreForPlayer(player);

			var ballIndex = BallController.Balls.FindIndex(b => b == ball);
			// Overwritten on every pad hit, so only the most recent toucher of each ball can
			// score.
			_lastPlayerTouched[ballIndex] = player;

			playerScore.Touched++;
		}

		[Server]
		private void UpdateAllScoreDisplays() {
			for (var i = 0; i < Constants.NB_FACES; i++) {
				var playerScore = _scorePerFace[i];
				if (playerScore != null) {
					RpcScoreChanged(i, playerScore.Points, playerScore.Missed, playerScore.Touched);
				}
			}
		}

		[Server]
		private void AccelerateBall(BallController ball) {
			ball.Accelerate();
			// Clients hold their own BallController instances, so the ball is named by its network
			// id.
			var ballNetId = ball.GetComponent<NetworkIdentity>().netId;
			RpcAccelerateBall(ballNetId.Value);
		}

		[Server]
		private PlayerScore GetScoreForFaceObject(GameObject faceObject) {
			var faceId = GetFaceObjectId(faceObject);
			return faceId == Constants.NO_FACE ? null : _scorePerFace[faceId];
		}

		[Server]
		private PlayerScore GetScoreForPlayer(GameObject player) {
			var faceId = GetPlayerFaceId(player);
			return faceId == Constants.NO_FACE ? null : _scorePerFace[faceId];
		}

		[Server]
		private void UpdateBallsSpeed(float newSpeed) {
			BallController.Balls.ForEach(ball => {
				ball.Speed = newSpeed;
			});

			RpcUpdateBallsSpeed(newSpeed);
		}
		#endregion

		#region client rpcs
		[ClientRpc]
		private void RpcAccelerateBall(uint ballNetId) {
			// On the host the balls are the server's own, which AccelerateBall has already sped up.
			if (isServer) {
				return;
			}
			// The clients' balls are found by tag and matched on that network id.
			var balls = GameObject.FindGameObjectsWithTag("Ball")
				.Where(ball => ball.GetComponent<NetworkIdentity>().netId.Value == ballNetId)
				.Select(ball => ball.GetComponent<BallController>());
			balls.ForEach(ball => {
				ball.Accelerate();
			});
		}

		[ClientRpc]
		private void RpcScoreChanged(int faceId, int points, int missed, int touched) {
			// Each face's display is looked up by face id on every client.
			AbstractScoreDisplay.ScoreDisplaysPerFace[faceId].OnScoreChanged(points, missed, touched);
		}

		[ClientRpc]
		private void RpcMatchFinished(int faceId, int points, int missed, int touched, bool isWinner) {
			AbstractScoreDisplay.ScoreDisplaysPerFace[faceId].OnMatchFinished(points, missed, touched, isWinner);
		}

		[ClientRpc]
		private void RpcUpdateMiddleText(string text) {
			MiddleText.text = text;
		}

		[ClientRpc]
		private void RpcUpdateBallsSpeed(float newSpeed) {
			BallController.Balls.ForEach(ball => {
				ball.Speed = newSpeed;
			});
		}

		[ClientRpc]
		private void RpcExplosion(Vector3 position, Quaternion rotation, bool touchedPad) {
			// Only the position and rotation decide where the effect appears, so the first ball is
			// used whichever ball collided.
			BallController.Balls.First().Explosion(position, rotation, touchedPad);
		}
		#endregion

		private int GetPlayerFaceId(GameObject player) {
			if (player == null) {
				return Constants.NO_FACE;
			}
			// A pad's face is the index of its parent's name in FacesNames; Array.IndexOf gives -1
			// when the name is absent.
			return Array.IndexOf(Constants.FacesNames, player.transform.parent.name);
		}

		private int GetFaceObjectId(GameObject faceObject) {
			// A face object is identified by its own name in FacesObjectsNames.
			return Array.IndexOf(Constants.FacesObjectsNames, faceObject.name);
		}
	}
}
