/*
 * A building where a worker is stationed to activate a hidden militia unit that attacks enemies
 * within AttackRadius. Clicking with no worker posts a request for an E_WORKER. Clicking while
 * staffed gives the militia the tent itself as a target. An arrival of any type other than
 * E_WORKER dismisses the worker and resets and hides the militia. Update checks the zone every 0.2
 * s while the militia is active and idle. BorderRenderer is scaled so its sprite spans
 * 2·AttackRadius, and it shows on hover only while staffed.
 */
namespace game
{
	using System.Collections.Generic;
	using Interactable;
	using UnityEngine;

	public class MilitaryTent : WorkerController
	{
		public float AttackRadius;
		public SpriteRenderer BorderRenderer;
		public GameObject TentHotspotGameObject;

		private CWorker _militia;
		private CWorker _worker;
		private float _timePassed = 0;
		private float _checkTimeout = 0.2f;
		private Point _militiaInitialPos;
		private CUnitController _uc;
		private BuildingIcon _buildingIcon;
		private IMouseEvents _tentHotspot;
		
		/// <summary>
		/// Keeps the border preview in step with AttackRadius in the editor; e.g. radius 3 on a
		/// sprite 2 units wide gives an x scale of 3.
		/// </summary>
		private void OnValidate()
		{
			if (BorderRenderer?.sprite == null)
			{
				return;
			}
			
			BorderRenderer.transform.localScale =
				new Vector3(2 * AttackRadius / BorderRenderer.sprite.bounds.size.x,
					2 * AttackRadius / BorderRenderer.sprite.bounds.size.y, 1);
		}

		protected override void CancelInteraction()
		{
			IsWorkTarget = false;
			Self.GetGameWorkersInterface().RemoveWorkerTarget(Self);
		}

		protected override void OnWorkerArrived(CWorker worker)
		{
			IsWorkTarget = false;
			
			if (worker.WorkerType == E_PEOPLE_TYPE.E_WORKER)
			{
				_worker = worker;
				_worker.StateMachine.SetState(new BuildingWorkingState(worker));
				_buildingIcon.Lighten();
				_militia.gameObject.SetActive(true);
			}
			else
			{
				_worker.StateMachine.SetState(new IdleState(_worker));
				_worker = null;
				_buildingIcon.Darken();
				_militia.StateMachine.SetState(new IdleState(_militia));
				_militia.SetCurrentPosition(_militiaInitialPos.Position);
				_militia.gameObject.SetActive(false);
			}
		}

		protected override bool IsInteractionAllowed()
		{
			// Requires no pending request, WorkerCanCame, and a militia that is not already moving
			// to work. The null check comes first because the militia may not have a state machine
			// yet.
			return !IsWorkTarget && WorkerCanCame() && (_militia.StateMachine == null ||
			                                            _militia.StateMachine.CurrentState.Type !=
			                                            typeof(MovingToWorkState));
		}

		protected override bool IsBubbleAllowed()
		{
			return !IsWorkTarget;
		}

		protected override void InitListeners()
		{
			_uc = CLevelController.Instance.GetUnitController();
			_buildingIcon = GetComponentInChildren<BuildingIcon>();
			// Includes inactive objects because the militia stays hidden until a worker arrives.
			_militia = GetComponentInChildren<CWorker>(true);
			// Used at dismissal to put the militia back at its starting waypoint.
			_militiaInitialPos = CWaypoints.Instance.GetNearPoint(_militia.transform.position);
			
			BorderRenderer.transform.localScale =
				new Vector3(2 * AttackRadius / BorderRenderer.sprite.bounds.size.x, 
					2 * AttackRadius / BorderRenderer.sprite.bounds.size.y, 1);
			BorderRenderer.enabled = false;

			_tentHotspot = TentHotspotGameObject.GetComponent<IMouseEvents>();
			
			_tentHotspot.OnMouseEnterInteraction.AddListener(()=>{
				if (_worker != null)
				{
					BorderRenderer.enabled =  true;
				}
			});

			_tentHotspot.OnMouseExitInteraction.AddListener(() =>
			{
				BorderRenderer.enabled = false;
			});
			Self.HandleInteractionDelegates.Add(() =>
			{
				if (_worker != null)
				{
					_militia.AddTarget(new WorkerTarget(Self, null));
				}
				else
				{
					if (!IsWorkTarget)
					{
						Self.GetGameWorkersInterface().AddWorkerTarget(Self, new List<E_PEOPLE_TYPE>() {E_PEOPLE_TYPE.E_WORKER});
					}
				}

				// Set in both branches, so a second click before arrival neither repeats the
				// worker request nor allows another interaction.
				IsWorkTarget = true;
			});

			// Cancels only a pending request; a worker already inside is not dismissed here.
			Self.MouseEvents.OnMouseRightDownInteraction.AddListener(() =>
			{
				if (IsWorkTarget && _worker == null)
				{
					this.CancelInteraction();
					IsWorkTarget = false;
				}
			});
			
			
			InitCheckMarker();
			
			Self.CollectBubbleInfoDelegates.Add(AddBubbleInfo);
		}


		public void UpdateAttackRadius(float radius)
		{
			AttackRadius = radius;
			BorderRenderer.transform.localScale =
				new Vector3(2 * AttackRadius / BorderRenderer.sprite.bounds.size.x,
					2 * AttackRadius / BorderRenderer.sprite.bounds.size.y, 1);
		}

		private void Update()
		{
			// The check timer does not advance while the militia is hidden or already has a
			// target.
			if (!_militia.gameObject.activeSelf || _militia.TargetEnemy != null)
			{
				return;
			}

			_timePassed += Time.deltaTime;

			if (_timePassed < _checkTimeout)
				return;

			_timePassed = 0;
			
			// Takes the first enemy in the zone that can be targeted and isn't immune, or null if
			// none qualify.
			var enemy = _uc.GetEnemiesInAZone(BorderRenderer.transform.position, AttackRadius)
				.Find((e =>  e.CanBeTarget() && !e.Config.IsImmuneToDamage));

			if (enemy != null)
			{
				_militia.AddTarget(new WorkerTarget(enemy, null));
			}
		}

		protected override void AddBubbleInfo(BubbleInfo info)
		{
			// Title keys for a staffed and an empty tent.
			info.Title = _worker != null ? "stop_working" : "add_worker";
		}
	}
}
