namespace Interactable
{
    public interface IWorkerController
    {
        /// <summary>
        /// Starts the current stage's work without workers (time stages).
        /// </summary>
        void StartWorking();
    }
}
