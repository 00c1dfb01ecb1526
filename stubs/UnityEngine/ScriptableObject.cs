// Stand-in for UnityEngine.ScriptableObject (Unity engine).
namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            var so = System.Activator.CreateInstance<T>();
            Engine.FillSerialized(so, 0);
            Engine.Send(so, "Awake");
            Engine.Send(so, "OnEnable");
            return so;
        }
    }
}
