/*
 * A draggable puzzle piece. It appears only once the profile holds its collected flag, starts at a
 * random point in the spawn zone, and follows the pointer inside the move zone. Coming within
 * SetInPlaceRadius of its scene position while dragged snaps it there, locks it and saves a placed
 * flag.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace game {
	public class PuzzlePieceUI : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler {
		public RectTransform PuzzleSpawnZone;
		public RectTransform PuzzleMoveZone;
		public ParticleSystem SetInPlaceParticles;
		public float SetInPlaceRadius = 5;

		/// <summary>
		/// Flags read "puzzle_piece_" plus the object name, with "_placed" appended for the placed
		/// flag.
		/// </summary>
		public static string PuzzlePiecePrefix = "puzzle_piece_";
		private static string PuzzlePlacedPostfix = "_placed";
		/// <summary>
		/// Shared by all pieces, and each Awake refills them from its own zones.
		/// </summary>
		public static Vector3[] SpawnZoneCorners = new Vector3[4];
		public static Vector3[] MoveZoneCorners = new Vector3[4];

		private Vector3 _correctPosition;
		private RectTransform _rect;
		private bool _isPlaced;
		private Image _image;


		private void Awake() {
			_image = GetComponent<Image>();
			_rect = GetComponent<RectTransform>();
			// The position set in the scene is taken as the solved spot.
			_correctPosition = _rect.localPosition;

			PuzzleSpawnZone.GetWorldCorners(SpawnZoneCorners);
			PuzzleMoveZone.GetWorldCorners(MoveZoneCorners);

			var profile = GameController.Instance.Profile;

			var flagName = PuzzlePiecePrefix + gameObject.name;

			if (!profile.HasFlag(flagName)) {
				gameObject.SetActive(false);
				return;
			}

			flagName += PuzzlePlacedPostfix;
			if ((_isPlaced = profile.HasFlag(flagName)) == false) {
				ShufflePosition();
			} else {
				_image.raycastTarget = false;
				// A placed piece ignores raycasts and drops to the back, so loose pieces stay
				// draggable over it.
				transform.SetAsFirstSibling();
			}
		}

		private void ShufflePosition() {
			// GetWorldCorners fills bottom-left first and top-right third, so these ranges span
			// the whole zone.
			var x = Random.Range(SpawnZoneCorners[0].x, SpawnZoneCorners[2].x);
			var y = Random.Range(SpawnZoneCorners[0].y, SpawnZoneCorners[2].y);
			_rect.position = new Vector2(x, y);
		}

		public void OnBeginDrag(PointerEventData eventData) {
			GameController.Instance.GetSoundManager().PlayOneShotSound("button");
			// Making it the last sibling draws the dragged piece above the others.
			transform.SetAsLastSibling();
		}

		private void SetInPlace() {
			_isPlaced = true;
			_rect.localPosition = _correctPosition;
			_image.raycastTarget = false;
			transform.SetAsFirstSibling();

			
			GameController.Instance.GetSoundManager().PlayOneShotSound("stamp");

			var profile = GameController.Instance.Profile;
			var flagName = PuzzlePiecePrefix + gameObject.name;
			flagName += PuzzlePlacedPostfix;
			profile.SetFlag(flagName);

			if (SetInPlaceParticles != null) {
				SetInPlaceParticles.transform.position = transform.position;
				SetInPlaceParticles?.Play();
			}
		}

		private bool IsInPlace() {
			// Distance is measured in local units. With radius 5, a piece 3 units off snaps and
			// one 6 units off does not.
			return Vector2.Distance(_rect.localPosition, _correctPosition) < SetInPlaceRadius;
		}

		public void OnDrag(PointerEventData eventData) {
			if (_isPlaced) {
				return;
			}

			RectTransformUtility.ScreenPointToWorldPointInRectangle(
				_rect.parent.GetComponent<RectTransform>(),
				Input.mousePosition,
				Camera.main,
				out var gloPos);
			gloPos.x = Mathf.Clamp(gloPos.x, MoveZoneCorners[0].x, MoveZoneCorners[2].x);
			gloPos.y = Mathf.Clamp(gloPos.y, MoveZoneCorners[0].y, MoveZoneCorners[2].y);
			_rect.position = gloPos;

			if (IsInPlace()) {
				// Clearing pointerDrag and sending end-drag stops the drag at once, before the
				// piece is locked.
				eventData.pointerDrag = null;
				ExecuteEvents.Execute(gameObject, eventData, ExecuteEvents.endDragHandler);
				SetInPlace();
			}
		}

		public void OnEndDrag(PointerEventData eventData) { }
	}
}
