// Stand-in for UnityEngine.ParticleSystem (Unity engine): shows nothing.
namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        public void Play() { }
    }
}
