using CubeBall.Tools;
using UnityEngine;

namespace CubeBall.Game
{
	public class AIPadController : MonoBehaviour
	{
		private const float PAD_DISTANCE_FROM_FACE = 0.15f;
		private const float MAX_SPEED = 5f;

		private float _precision;
		private Vector3 _faceSize;

		/// <summary>
		/// Places the pad in front of its face, as PlayerPadController does. A lower precision
		/// value makes a faster, so harder, pad.
		/// </summary>
		public void InitAIPad(int faceId, float precision)
		{
			_precision = precision;

			var face = GameObject.Find(Constants.FacesObjectsNames[faceId]);
			_faceSize = face.GetComponent<BoxCollider>().size;

			transform.parent = face.transform.parent;
			transform.localPosition = new Vector3(0, 0, PAD_DISTANCE_FROM_FACE);
			transform.localRotation = Quaternion.identity;
		}

		void Update()
		{
			if (BallController.Balls.Count == 0) return;

			var ball = BallController.Balls.MinBy(b => Vector3.Distance(b.transform.position, transform.position));
			var faceSpace = transform.parent;
			var target = Quaternion.Inverse(faceSpace.rotation) * (ball.transform.position - faceSpace.position);

			// Moves in the face's plane toward the ball, at a speed set by precision, and never
			// past the face's edges.
			var position = transform.localPosition;
			var maxStep = MAX_SPEED / _precision * Time.deltaTime;
			position.x = Mathf.Clamp(Mathf.MoveTowards(position.x, target.x, maxStep), -_faceSize.x / 2, _faceSize.x / 2);
			position.y = Mathf.Clamp(Mathf.MoveTowards(position.y, target.y, maxStep), -_faceSize.y / 2, _faceSize.y / 2);
			transform.localPosition = position;
		}
	}
}
