// Stand-in for UnityEngine.Playables.PlayableDirector (Unity engine): no timeline asset, so nothing plays; the host sets duration (0 otherwise).
namespace UnityEngine.Playables
{
    public class PlayableDirector : Behaviour
    {
        public double time { get; set; }
        public double duration { get; set; }

        public void Play() { }
        public void Stop() { }
        public void Evaluate() { }
    }
}
