using Interactable;
using UnityEngine;
using UnityEngine.Events;

namespace game
{
    /// <summary>
    /// Each frame, scares every scareable worker within ZoneRadius of the border sprite's position
    /// and raises OnScaredTrigger once for each worker scared. With IsEnt set, only workers whose
    /// target is tagged "Tree" and who are in WorkingState count. The border sprite, sized to the
    /// zone diameter, is hidden in Awake and shown only on hover through the parent's mouse events.
    /// </summary>
    public class ScareZoneSpell : MonoBehaviour
    {
        public float ZoneRadius = 0.5f;
        public bool IsEnt = false;

        public SpriteRenderer BorderRenderer;

        public UnityEvent OnScaredTrigger;

        private CUnitController _uc;


        private void OnValidate()
        {
            if (BorderRenderer?.sprite == null)
                return;
            BorderRenderer.transform.localScale = new Vector3(2 * ZoneRadius / BorderRenderer.sprite.bounds.size.x,
                2 * ZoneRadius / BorderRenderer.sprite.bounds.size.y, 1);
        }

        private void Awake()
        {
            _uc = CLevelController.Instance.GetUnitController();

            if (BorderRenderer != null)
            {
                BorderRenderer.transform.localScale = new Vector3(2 * ZoneRadius / BorderRenderer.sprite.bounds.size.x,
                    2 * ZoneRadius / BorderRenderer.sprite.bounds.size.y, 1);
                BorderRenderer.enabled = false;

                var mouseEvents = GetComponentInParent<IMouseEvents>();

                mouseEvents.OnMouseEnterInteraction.AddListener(() => { BorderRenderer.enabled = true; });
                mouseEvents.OnMouseExitInteraction.AddListener(() => { BorderRenderer.enabled = false; });
            }
        }

        private void Update()
        {
            // The zone is centred on BorderRenderer's transform, not on this object's transform.
            _uc.GetWorkersInZone(BorderRenderer.transform.position, ZoneRadius, true)
                        .ForEach(worker =>
                        {
                            // In Ent mode, a worker is skipped if it has no target, if its target
                            // is not tagged "Tree", or if it is not currently working.
                            if (IsEnt)
                                if (worker.TargetObject == null || !worker.TargetObject.gameObject.CompareTag("Tree") || worker.StateMachine.CurrentState.Type != typeof(WorkingState))
                                    return;
                            // OnScaredTrigger fires once for each worker whose CanBeScared returns
                            // true this frame, so several workers give several invocations.
                            if (worker.CanBeScared())
                            {
                                worker.ScareMe();
                                OnScaredTrigger.Invoke();
                            }
                        });
        }
    }
}
