/*
 * Spawns a copy of a worker prefab at this position and moves it onto the closest free waypoint to
 * the waypoint found in Awake.
 */
using UnityEngine;

namespace game
{
    public class WorkerSpawnPoint : MonoBehaviour
    {
        public CWorker CharacterToSpawn;
        private Point _spawnPoint;

        private void Awake()
        {
            _spawnPoint = CWaypoints.Instance.GetNearPoint(transform.position);
        }

        public void Spawn()
        {
            var worker = Instantiate(CharacterToSpawn, transform.position, Quaternion.identity);
            var closestPnt = CWaypoints.Instance.GetClosestFreePointsTo(_spawnPoint, 1)[0];
            // Workers whose type is the enum's default value keep their own home and idle points.
            if (worker.WorkerType != default(E_PEOPLE_TYPE))
            {
                worker.HomePoint = _spawnPoint;
                worker.StayIdlePoint = closestPnt;
            }

            worker.SetCurrentPosition(closestPnt.Position);
        }
    }
}
