/*
 * Places a player's pad on its assigned cube face and, for the local player only, makes the pad
 * follow where the head is looking. InitPlayer must run before Update does any work: it sets
 * FaceId and HasAuthority and moves the pad next to its face. For the local player it also moves
 * the camera rig there, recolours the pad and turns the score displays. A face of
 * Constants.NO_FACE makes the player a spectator, who is hidden and whose pad never moves.
 */
using CubeBall.NetworkMatch;
using CubeBall.Tools;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace CubeBall.Game
{
	public class PlayerPadController : MonoBehaviour
	{
		private const float PAD_DISTANCE_FROM_FACE = 0.2f;

		public Material LocalPlayerMaterial;

		public int FaceId { get; private set; }
		public bool HasAuthority { get; private set; }

		private GameObject _face;
		private GvrHead _gvrHead;
		private Collider _faceCollider;
		private bool _isSpectator;

		public void InitPlayer(int faceId)
		{
			var networkIdentity = GetComponent<NetworkIdentity>();
			// Without a NetworkIdentity the pad counts as locally owned; otherwise only the local
			// player's copy has authority.
			HasAuthority = networkIdentity == null || networkIdentity.isLocalPlayer;
			FaceId = faceId;

			if (FaceId == Constants.NO_FACE)
			{
				InitSpectator();
				return;
			}

			string faceName = Constants.FacesObjectsNames[FaceId];
			_face = GameObject.Find(faceName);
			_faceCollider = _face.GetComponent<BoxCollider>();

			// The pad shares the face's parent, so the localPosition and localRotation set below
			// are in the same frame as the face.
			transform.parent = _face.transform.parent;
			transform.localPosition = new Vector3(0, 0, 0.02f);
			transform.localRotation = Quaternion.identity;

			// only the owner of the object moves it
			if (!HasAuthority) return;

			_gvrHead = Camera.main.GetComponentInParent<GvrHead>();
			_gvrHead.transform.parent = transform.parent;
			_gvrHead.transform.localPosition = new Vector3(0, 0, -0.3f);
			_gvrHead.transform.localRotation = Quaternion.identity;

			GetComponent<Renderer>().material = LocalPlayerMaterial; // paint local player a different color
			var localScoreDisplay = GameObject.Find("ScoreText").GetComponent<LocalPlayerScoreDisplay>();
			localScoreDisplay.ChangeFaceId(FaceId);
			OtherPlayerScoreDisplay.RotateAllForObserver(FaceId);
		}

		private void InitSpectator()
		{
			_isSpectator = true;
			GetComponent<BoxCollider>().enabled = false;
			GetComponent<NetworkTransform>().enabled = false;
			GetComponent<MeshRenderer>().enabled = false;

			// only the owner of the object moves it
			if (!HasAuthority) return;

			_gvrHead = Camera.main.GetComponentInParent<GvrHead>();

			GameObject.Find("ScoreText").GetComponent<Text>().text = string.Empty;
			Camera.main.transform.localPosition = new Vector3(0, 0, -15);
			_gvrHead.target = GameObject.Find("Arena").transform;
			GameObject canvas = GameObject.Find("GroundCanvasPrefab"); // looking from bottom disable ground canvas
			canvas.gameObject.SetActive(false);
		}

		private void Update()
		{
			if (!HasAuthority || _isSpectator) return;

			Ray ray = _gvrHead.Gaze;
			RaycastHit hit;

			// The raycast goes against this face's collider alone, up to 15 units, so the pad
			// follows the gaze point on its own face only.
			if (!_faceCollider.Raycast(ray, out hit, 15f)) return;
			if (hit.collider.gameObject.GetInstanceID() != _face.GetInstanceID()) return;

			// The pad is placed 0.2 units from the hit point along its own forward axis.
			transform.position = hit.point + transform.forward * PAD_DISTANCE_FROM_FACE;
		}
	}
}
