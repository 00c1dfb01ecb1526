using UnityEngine;

namespace game
{
    /// <summary>
    /// A pen for one sheep; a sheep on its way reserves it (WouldBeOccupied).
    /// </summary>
    public class SheepPaddock : MonoBehaviour
    {
        public Transform SheepPosTransform;
        // Wolves inside this box drive the penned sheep out.
        public BoxCollider WolfsRadar;
        // Shown for a moment when a sheep finds no free paddock.
        public GameObject Highlight;

        [HideInInspector] public Point Position;
        [HideInInspector] public bool WouldBeOccupied;

        public Sheep Occupant { get; private set; }

        public bool IsFreeFor(Sheep sheep)
        {
            return !WouldBeOccupied && (Occupant == null || Occupant == sheep);
        }

        public void Occupy(Sheep sheep)
        {
            Occupant = sheep;
        }

        public void Deoccupy()
        {
            Occupant = null;
        }

        private void Start()
        {
            // In Start, after CWaypoints has built its points in Awake.
            Position = CWaypoints.Instance.GetNearPoint(transform.position);
        }
    }
}
