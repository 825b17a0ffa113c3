/*
 * Shows another player's score on the cube face that display belongs to, turned so the local
 * player can read it from their own face. RotateAllForObserver picks every OtherPlayerScoreDisplay
 * out of the shared ScoreDisplaysPerFace collection and sets the parent rotation of each one from
 * a fixed table, indexed first by the observer's face and then by the display's FaceId.
 * PlayerPadController calls it once the local player's face is known. While the match runs the
 * text is only the points in a large font; at the end it switches to a smaller multi-line summary.
 */
using CubeBall.Tools;
using System.Linq;
using UnityEngine;

namespace CubeBall.Game
{
	public class OtherPlayerScoreDisplay : AbstractScoreDisplay
	{
		/// <summary>
		/// Six rows of six rotations: the row is the observer's face, the column is the face the
		/// display sits on. For example, observer face 2 and FaceId 5 give Euler(0, 0, 180).
		/// </summary>
		private static readonly Quaternion[][] LOCAL_ROTATIONS_PER_OBSERVER_FACE = new[]
		{
			new[]
			{
				Quaternion.Euler(0, 0, 0),
				Quaternion.Euler(0, 180, 0),
				Quaternion.Euler(0, 180, 90),
				Quaternion.Euler(0, 180, 270),
				Quaternion.Euler(0, 180, 0),
				Quaternion.Euler(0, 0, 0)
			},
			new[]
			{
				Quaternion.Euler(0, 180, 0),
				Quaternion.Euler(0, 0, 0),
				Quaternion.Euler(0, 180, 270),
				Quaternion.Euler(180, 0, 270),
				Quaternion.Euler(0, 180, 0),
				Quaternion.Euler(0, 0, 0)
			},
			new[]
			{
				Quaternion.Euler(180, 0, 270),
				Quaternion.Euler(180, 0, 90),
				Quaternion.Euler(0, 0, 0),
				Quaternion.Euler(180, 0, 0),
				Quaternion.Euler(0, 180, 0),
				Quaternion.Euler(0, 0, 180)
			},
			new[]
			{
				Quaternion.Euler(0, 180, 270),
				Quaternion.Euler(0, 180, 90),
				Quaternion.Euler(180, 0, 0),
				Quaternion.Euler(0, 0, 0),
				Quaternion.Euler(0, 180, 0),
				Quaternion.Euler(0, 0, 180)
			},
			new[]
			{
				Quaternion.Euler(0, 180, 0),
				Quaternion.Euler(0, 180, 0),
				Quaternion.Euler(0, 180, 0),
				Quaternion.Euler(0, 180, 0),
				Quaternion.Euler(0, 0, 0),
				Quaternion.Euler(0, 0, 0)
			},
			new[]
			{
				Quaternion.Euler(0, 180, 0),
				Quaternion.Euler(0, 180, 0),
				Quaternion.Euler(180, 0, 0),
				Quaternion.Euler(180, 0, 0),
				Quaternion.Euler(0, 180, 0),
				Quaternion.Euler(0, 180, 0)
			}
		};

		public static void RotateAllForObserver(int observerFaceId)
		{
			var otherPlayerScoreDisplays = ScoreDisplaysPerFace
				.Where(s => s is OtherPlayerScoreDisplay)
				.Select(s => s as OtherPlayerScoreDisplay);

			foreach (var otherPlayerScoreDisplay in otherPlayerScoreDisplays)
			{
				otherPlayerScoreDisplay.RotateForObserver(observerFaceId);
			}
		}

		public void RotateForObserver(int observerFace)
		{
			transform.parent.localRotation = LOCAL_ROTATIONS_PER_OBSERVER_FACE[observerFace][FaceId];
		}

		public override void OnScoreChanged(int points, int missed, int touched)
		{
			_scoreText.fontSize = 300;
			_scoreText.text = points.ToString();
		}

		public override void OnMatchFinished(int points, int missed, int touched, bool isWinner)
		{
			_scoreText.fontSize = 100;
			// The winner line carries its own newline, so for everyone else the text starts
			// directly with the score line.
			_scoreText.text = string.Format("{0}score: {1}\nmissed: {2}\ntouched: {3}",
				isWinner ? "Winner\n" : string.Empty,
				points,
				missed,
				touched);
		}
	}
}
