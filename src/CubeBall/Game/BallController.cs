/*
 * Moves one ball through its rigidbody and reports what it hits. Each ball joins the static Balls
 * list in Start and leaves it in OnDestroy, so the list holds the balls that AI pads and the
 * host's show command read. The launch methods set the velocity from Speed, and Accelerate raises
 * Speed by 10% and rescales the velocity to match. On each collision the velocity is reflected
 * about the contact normal and, off a pad, bent by where the pad was hit, keeping its former
 * magnitude. Collided then fires, followed by the pad event or the face event.
 */
using System;
using System.Collections.Generic;
using CubeBall.Tools;
using UnityEngine;

namespace CubeBall.Game
{
	public class BallController : MonoBehaviour
	{
		private const float ACCELERATION_FACTOR = 1.1f;
		private const float PAD_STEERING = 1f;
		private const float EXPLOSION_SECONDS = 1f;

		/// <summary>
		/// Every ball from its Start until it is destroyed.
		/// </summary>
		public static List<BallController> Balls = new List<BallController>();

		/// <summary>
		/// Collided fires on every collision; afterwards at most one of the other two fires, and a
		/// hit on anything that is neither a pad nor a face fires only Collided.
		/// </summary>
		public event Action<BallController, ContactPoint, Collision> Collided;
		public event Action<BallController, ContactPoint, Collision> CollidedWithPad;
		public event Action<BallController, ContactPoint, Collision> CollidedWithFace;

		public float Speed = 5f;
		public GameObject ExplosionPrefab;

		private Rigidbody _rigidbody;
		private Vector3 _startPosition;

		void Awake()
		{
			_rigidbody = GetComponent<Rigidbody>();
		}

		void Start()
		{
			// Recorded in Start, so CenterStopBall always returns the ball to where it was first
			// placed.
			_startPosition = transform.position;
			Balls.Add(this);
		}

		void OnDestroy()
		{
			Balls.Remove(this);
		}

		public void CenterStopBall()
		{
			_rigidbody.velocity = Vector3.zero;
			transform.position = _startPosition;
		}

		public void StartBallMovement()
		{
			_rigidbody.velocity = UnityEngine.Random.onUnitSphere * Speed;
		}

		public void MoveDemonstration()
		{
			StartBallMovement();
		}

		public void MoveToBack()
		{
			var backFace = GameObject.Find(Constants.FacesObjectsNames[(int)Constants.Face.Back]);
			// Aims at the back face object's position at the current Speed, wherever the ball is
			// now.
			_rigidbody.velocity = (backFace.transform.position - transform.position).normalized * Speed;
		}

		public void Accelerate()
		{
			// The direction is kept and only the speed grows: 5 becomes 5.5, then 6.05.
			Speed *= ACCELERATION_FACTOR;
			_rigidbody.velocity = _rigidbody.velocity.normalized * Speed;
		}

		public void Explosion(Vector3 position, Quaternion rotation, bool touchedPad)
		{
			Destroy(Instantiate(ExplosionPrefab, position, rotation), EXPLOSION_SECONDS);
		}

		void OnCollisionEnter(Collision col)
		{
			// Only the first contact point counts.
			var contact = col.contacts[0];
			var isPad = col.gameObject.CompareTag("Player");
			var direction = Vector3.Reflect(_rigidbody.velocity, contact.normal).normalized;

			if (isPad)
			{
				// The part of the pad that was hit steers the ball: up from the upper part, left
				// from the left part, as the pad's owner sees it.
				var pad = col.gameObject.transform;
				// The contact point in the pad's own axes, so x and y are the offsets from the
				// pad's centre across its face.
				var hitOnPad = Quaternion.Inverse(pad.rotation) * (contact.point - pad.position);
				// Example: a ball moving at (0, 0, -5) hits an unrotated pad whose normal is (0,
				// 0, 1), at local offset (0.3, 0.2). The reflection gives (0, 0, 1), and steering
				// turns it into (0.3, 0.2, 1).
				direction += pad.rotation * new Vector3(hitOnPad.x, hitOnPad.y, 0) * PAD_STEERING;
			}

			// The new direction is scaled to the speed the ball had when it hit, not to Speed, so
			// the example above leaves at 5 along (0.3, 0.2, 1) normalized.
			_rigidbody.velocity = direction.normalized * _rigidbody.velocity.magnitude;

			Collided?.Invoke(this, contact, col);
			if (isPad)
			{
				CollidedWithPad?.Invoke(this, contact, col);
			}
			else if (Array.IndexOf(Constants.FacesObjectsNames, col.gameObject.name) != -1)
			{
				CollidedWithFace?.Invoke(this, contact, col);
			}
		}
	}
}
