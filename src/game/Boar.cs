/*
 * Claims a field for each boar through one static map shared by every Boar instance, so two
 * enemies do not take the same field. SetFieldTarget picks the nearest free field,
 * ReleaseFieldTarget drops a claim, and OnDestroy clears whatever the destroyed boar still holds.
 * GoToMainState swaps the base patrol for BoarBehaviorState, and the empty Update override stops
 * the base class's per-frame worker scaring.
 */
using System.Collections.Generic;
using System.Linq;
using Interactable;
using PathCreation;
using UnityEngine;

namespace game
{
    public class Boar : CEnemy
    {
        private static readonly Dictionary<InteractableObject, CEnemy> FieldTargetToEnemyDict =
            new Dictionary<InteractableObject, CEnemy>();

        public override void GoToMainState()
        {
            StateMachine.SetState(new BoarBehaviorState(this));
        }

        public InteractableObject SetFieldTarget()
        {
            var allFields = 
                GameObject.FindGameObjectsWithTag("Field")
                    .Select(f => f.GetComponent<InteractableObject>());
            var waypoints = CWaypoints.Instance;
            // Fields are ranked by how many waypoints the road path from the boar's current point
            // takes. A field 3 points away is tried before one 7 points away, and OrderBy keeps
            // scene order on ties.
            var sortedFields = allFields.OrderBy(f => waypoints.GetPath(CurrentRoadPoint, f.PlacePos).Count);
            InteractableObject target = null;
            foreach (var field in sortedFields)
            {
                // A field qualifies only if no enemy has claimed it, the road to it has no
                // dangerous point, and its state is named "collect".
                if (!FieldTargetToEnemyDict.ContainsKey(field) &&
                    CWaypoints.Instance.GetRoadDangerousPoint(CurrentRoadPoint, field.PlacePos, true) == null && field.CurrentStateData.StateName == "collect")
                {
                    target = field;
                    break;
                }
            }

            if (target != null)
            {
                FieldTargetToEnemyDict[target] = this;
            }
            return target;
        }

        public void ReleaseFieldTarget(InteractableObject target)
        {
            if (target == null)
            {
                return;
            }
            
            // Check is needed mostly to not delete other monsters entry.
            if (FieldTargetToEnemyDict.ContainsKey(target) && FieldTargetToEnemyDict[target] == this)
            {
                FieldTargetToEnemyDict.Remove(target);
            }
        }

        protected override void Update() {}

        private void OnDestroy()
        {
            // Only the first field mapped to this boar is removed.
            if (FieldTargetToEnemyDict.ContainsValue(this))
            {
                var targetField =
                    FieldTargetToEnemyDict.FirstOrDefault(pair => pair.Value == this).Key; 
                FieldTargetToEnemyDict.Remove(targetField);
            }
        }
    }
}
