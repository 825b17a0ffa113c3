/*
 * Spins the object every frame at the given degrees per second around each axis, independent of
 * frame rate.
 */
using UnityEngine;

namespace CubeBall.Menu
{
	public class CubeRotation : MonoBehaviour
	{
		public float XRotation = 50;
		public float YRotation = 0;
		public float ZRotation = 0;

		void Update()
		{
			transform.Rotate(XRotation * Time.deltaTime, YRotation * Time.deltaTime, ZRotation * Time.deltaTime);
		}
	}
}
