/*
 * Enemy whose main state is SuccubusBehaviorState and which keeps a list of charmed workers. The
 * list is emptied on Reset, after the base reset.
 */
using System.Collections.Generic;

namespace game
{
    public class Succubus : CEnemy
    {
        public float CharmCastingTime = 10f;
        public List<CWorker> CharmedWorkers = new List<CWorker>();

        public override void GoToMainState()
        {
            StateMachine.SetState(new SuccubusBehaviorState(this));
        }

        public override void Reset()
        {
            base.Reset();
        CharmedWorkers.Clear();
}
    }
}
