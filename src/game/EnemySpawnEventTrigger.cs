/*
 * Fires once the spawn point produces its first enemy, and keeps that enemy as the object for
 * tutorial arrows.
 */
using UnityEngine;

namespace game
{
    public class EnemySpawnEventTrigger : GameEventTrigger
    {
        public EnemySpawnPoint SpawnPoint;

        public override void Init()
        {
            SpawnPoint.OnEnemySpawned.AddListener(OnEnemySpawned);            
        }

        void OnEnemySpawned(CEnemy enemy)
        {
            // Only the first spawn counts; later enemies leave the stored object and the trigger
            // alone.
            if (DynamicObject == null)
            {
                DynamicObject = enemy.gameObject;
                Trigger();
            }
        }
    }
}
