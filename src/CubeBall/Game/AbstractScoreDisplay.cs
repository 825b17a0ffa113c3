using CubeBall.Tools;
using UnityEngine;
using UnityEngine.UI;

namespace CubeBall.Game
{
	/// <summary>
	/// A score display on a UI Text. NetworkGameManager reaches each face's display through
	/// ScoreDisplaysPerFace, indexed by face id.
	/// </summary>
	public abstract class AbstractScoreDisplay : MonoBehaviour
	{
		public static AbstractScoreDisplay[] ScoreDisplaysPerFace = new AbstractScoreDisplay[Constants.NB_FACES];

		public int FaceId;

		protected Text _scoreText;

		protected virtual void Awake()
		{
			_scoreText = GetComponent<Text>();
			ScoreDisplaysPerFace[FaceId] = this;
		}

		public abstract void OnScoreChanged(int points, int missed, int touched);

		public abstract void OnMatchFinished(int points, int missed, int touched, bool isWinner);
	}
}
