/*
 * Shows the local player's score on a UI Text and, when the match ends, a summary; unlike other
 * displays, it claims a ScoreDisplaysPerFace slot only when ChangeFaceId gives it the player's
 * face.
 */
using UnityEngine.UI;

namespace CubeBall.Game
{
	public class LocalPlayerScoreDisplay : AbstractScoreDisplay
	{
		protected override void Awake()
		{
			// The local display takes a face's slot only once the player's face is known.
			_scoreText = GetComponent<Text>();
		}

		public void ChangeFaceId(int faceId)
		{
			FaceId = faceId;
			ScoreDisplaysPerFace[FaceId] = this;
		}

		public override void OnScoreChanged(int points, int missed, int touched)
		{
			_scoreText.text = string.Format("Score: {0}", points);
		}

		public override void OnMatchFinished(int points, int missed, int touched, bool isWinner)
		{
			// Only a winner gets a leading "Winner" line. For example, a winner with 3 points, 1
			// missed and 5 touched sees four lines; anyone else sees three.
			_scoreText.text = string.Format("{0}score: {1}\nmissed: {2}\ntouched: {3}",
				isWinner ? "Winner\n" : string.Empty,
				points,
				missed,
				touched);
		}
	}
}
