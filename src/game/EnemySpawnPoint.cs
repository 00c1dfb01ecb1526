/*
 * Spawns enemies at one point, reuses them through a pool, and gates spawning on level start,
 * activation triggers or weather. Awake fixes the spawn position (a "spawn_point" child or its own
 * position), the nearest road waypoint, and waypoints snapped from MovingGraph. Start chooses what
 * starts the job. With no GameEventTriggers and no TargetWeather, it starts on level start.
 * Otherwise every trigger must have fired and, if TargetWeather is set, that weather must be
 * active. SpawnPointJob spawns one enemy, then spawns again each time SpawnCooldown elapses while
 * there is room under MaxConcurrentEnemies, until the spawn count reaches EnemiesLevelLimit.
 */
namespace game
{
	using System.Collections;
	using System.Collections.Generic;
	using System.Linq;
	using UnityEngine;
	using UnityEngine.Events;

	public class EnemySpawnPoint : MonoBehaviour
	{
		/// <summary>
		/// Only enemies from the regular job are in _activeEnemies, so summoned enemies don't count
		/// toward this cap.
		/// </summary>
		public int MaxConcurrentEnemies = 1;
		public float SpawnCooldown = 20f;
		/// <summary>
		/// The job loop ends once _summonedEnemiesCount reaches this value; 0 also makes Summon do
		/// nothing.
		/// </summary>
		public int EnemiesLevelLimit = 1000;

		[HideInInspector]
		public EnemyEvent OnEnemySpawned = new EnemyEvent();
		public readonly List<Point> MovingGraphWaypoints = new List<Point>();
		
		public Graph MovingGraph;

		public CEnemy EnemyPrefab;

		public float StartDelay;
		public UnityEngine.Animator SpawnAnimator;

		[UnityEngine.Header("If not NONE, works only while target weather is active")]
		public WeatherController.WeatherTypes TargetWeather;

		private readonly List<CEnemy> _activeEnemies = new List<CEnemy>();
		private readonly List<CEnemy> _disabledEnemies = new List<CEnemy>();

		private readonly List<GameEventTrigger> _activationTriggers = new List<GameEventTrigger>();

		private UnityEngine.Coroutine _spawnCoroutine;
		/// <summary>
		/// Incremented per regular spawn and decremented per summoned enemy. Summons therefore give
		/// back room under EnemiesLevelLimit while the job is still running; e.g. limit 5 with 5
		/// spawned, then a summon of 2, leaves the count at 3.
		/// </summary>
		private int _summonedEnemiesCount;
		/// <summary>
		/// Accumulates only in frames with room for another enemy, and it is not reset when the job
		/// restarts.
		/// </summary>
		private float _timeFromLastSpawn;
		private WeatherController _weatherController;
		/// <summary>
		/// Makes StartDelay apply only to the first run of the job.
		/// </summary>
		private bool _isFirstStart = true;
		/// <summary>
		/// Once set by StopSpawnJob, StartSpawnJob does nothing; nothing in this class clears it.
		/// </summary>
		private bool _spawnerStopped = false;

		[HideInInspector] public Point RoadPoint;
		[HideInInspector] public Vector3 SpawnPoint;

		private const string SpawnPointName = "spawn_point";
		
		/// <summary>
		/// Only enemies this point spawned go back to the pool; summoned ones and any others are
		/// destroyed.
		/// Either way it leaves the level's active enemies.
		/// </summary>
		public void PutEnemyBackToPool(CEnemy enemy)
		{
			CLevelController.Instance.GetUnitController().RemoveActiveEnemy(enemy);
			if (_activeEnemies.Contains(enemy))
			{
				_activeEnemies.Remove(enemy);
				enemy.gameObject.SetActive(false);
				_disabledEnemies.Add(enemy);
			}
			else
			{
				UnityEngine.Object.Destroy(enemy.gameObject);
			}
		}

		/// <summary>
		/// Restarts the job from the beginning. The running job is stopped first so two jobs never
		/// run at once. A restart after the first run skips the delay and spawns immediately.
		/// </summary>
		public void StartSpawnJob()
		{
			if (_spawnerStopped) { return; }

			if (_spawnCoroutine != null)
			{
				this.StopCoroutine(this._spawnCoroutine);
			}

			this._spawnCoroutine = this.StartCoroutine(this.SpawnPointJob());
		}

		// дополнительный спавн врагов в этом пункте
		public void Summon(CEnemy prefab, int count)
		{
			if (EnemiesLevelLimit == 0)
			{
				return;
			}

			this.StartCoroutine(this.SummonCoroutine(prefab, count));
		}

		/// <summary>
		/// Creates one enemy per second. They are not added to _activeEnemies, so
		/// PutEnemyBackToPool destroys them instead of pooling them.
		/// </summary>
		private IEnumerator SummonCoroutine(CEnemy prefab,int count)
		{
			while (count > 0)
			{
				_summonedEnemiesCount--;
				
				var enemy = UnityEngine.Object.Instantiate(prefab);
				enemy.Reset();
				enemy.IsSummoned = true;
				enemy.Spawn(this);

				count--;
				yield return new WaitForSeconds(1);
			}
		}

		public void StopSpawnJob()
		{
			if (_spawnCoroutine != null)
			{
				this.StopCoroutine(_spawnCoroutine);
			}
			_spawnerStopped = true;
		}
		
		
		private void Awake()
		{
			// Transform.Find with a plain name looks only at direct children.
			var spawnPointTransform = transform.Find(SpawnPointName);
			SpawnPoint = spawnPointTransform?.transform.position ?? transform.position;
			
			RoadPoint = CWaypoints.Instance.GetNearPoint(SpawnPoint);
			
			// Graph points are local to the graph's transform, so each is converted to world space
			// before snapping to the nearest waypoint.
			MovingGraph.Points.ForEach((point =>
			{
				MovingGraphWaypoints.Add(CWaypoints.Instance.GetNearPoint(MovingGraph.transform.TransformPoint(point.Point)));
			}));
		}

		private void Start()
		{
			this._weatherController = CLevelController.Instance.WeatherController;
			_activationTriggers.AddRange(GetComponents<GameEventTrigger>());
			_activationTriggers.ForEach(t =>
			{
				t.OnTriggerActivated.AddListener(OnActivationTrigger);
				t.Init();
			});

			if (TargetWeather != WeatherController.WeatherTypes.NONE)
			{
				_weatherController.OnWeatherChange.AddListener(OnWeatherChanged);
			}

			// Without triggers or weather there is no other event to start the job.
			if (_activationTriggers.Count == 0 && TargetWeather == WeatherController.WeatherTypes.NONE)
			{
				CLevelController.Instance.OnLevelStarted.AddListener(StartSpawnJob);
			}
		}

		private void OnActivationTrigger()
		{
			if (TargetWeather != WeatherController.WeatherTypes.NONE)
			{
				// A trigger that fires under the wrong weather is ignored here. OnWeatherChanged
				// starts the job later, when the target weather arrives and all triggers report
				// triggered.
				if (TargetWeather != _weatherController.ActiveWeather) return;
			}

			if(_activationTriggers.All(t => t.IsTriggered)) StartSpawnJob();
		}

		private void OnWeatherChanged(WeatherController.WeatherTypes weatherType)
		{
			// With no triggers, All returns true, so weather alone decides.
			if (!_activationTriggers.All(t => t.IsTriggered)) return;

			if (weatherType == TargetWeather)
			{
				StartSpawnJob();
			}
			else
			{
				if (_spawnCoroutine != null)
				{
					StopCoroutine(_spawnCoroutine);
				}
				
				// Spawning pauses and the live enemies retreat, but they stay in _activeEnemies
				// and still fill the concurrency cap.
				_activeEnemies.ForEach(e => e.MoveBackToSpawnPoint());
			}
		}

		private IEnumerator SpawnPointJob()
		{
			if (this.StartDelay > 0 && this._isFirstStart)
			{
				this._isFirstStart = false;
				yield return new WaitForSeconds(this.StartDelay);
			}

			// The first spawn happens before the limit check, so even a limit of 0 spawns one
			// enemy here.
			yield return this.SpawnEnemyCoroutine();

			while (this._summonedEnemiesCount < EnemiesLevelLimit)
			{
				if (this._activeEnemies.Count < this.MaxConcurrentEnemies)
				{
					// The loop yields every frame, so this sums frame times; e.g. a cooldown of 20
					// at 60 fps needs about 1200 frames with room. The timer stops while a spawn
					// animation plays.
					this._timeFromLastSpawn += Time.deltaTime;

					if (this._timeFromLastSpawn >= this.SpawnCooldown)
					{
						this._timeFromLastSpawn = 0;
						yield return this.SpawnEnemyCoroutine();
					}
				}

				yield return null;
			}
		}
		

		private IEnumerator SpawnEnemyCoroutine()
		{
			if (this.SpawnAnimator != null)
			{
				// With an animator the enemy spawns when its animation callback fires, and the
				// listener is removed once the clip ends, or here when a stopped job left it.
				SpawnAnimator.GetComponent<AnimationCallback>().CallbackEvent.RemoveListener(SpawnEnemy);
				SpawnAnimator.GetComponent<AnimationCallback>().CallbackEvent.AddListener(SpawnEnemy);
				this.SpawnAnimator.Play("Spawn");
				yield return null;

				// Waits until layer 0's normalizedTime reaches 1, meaning one full play of the
				// current state. The yield above lets Play take effect before the check.
				while (this.SpawnAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1)
				{
					yield return null;
				}
				SpawnAnimator.GetComponent<AnimationCallback>().CallbackEvent.RemoveListener(SpawnEnemy);
			}
			else
			{
				SpawnEnemy(); 
				yield return null;
			}
			
		}

		/// <summary>
		/// Adds the enemy to the counts before OnEnemySpawned listeners run, then places it with
		/// Spawn.
		/// </summary>
		private void SpawnEnemy()
		{
			Debug.Log("SpawnEnemyCalled");
			var enemy = NewEnemy();
			_activeEnemies.Add(enemy);
			_summonedEnemiesCount++;

			OnEnemySpawned.Invoke(enemy);
			enemy.Spawn(this);
		}

		/// <summary>
		/// Reuses the oldest disabled enemy and resets it; only reused enemies get Reset here.
		/// </summary>
		private CEnemy NewEnemy()
		{
			if (_disabledEnemies.Count == 0)
			{
				return UnityEngine.Object.Instantiate(EnemyPrefab);
			}

			var enemy = _disabledEnemies.First();
			_disabledEnemies.Remove(enemy);
			enemy.Reset();
			return enemy;
		}
	}
}
