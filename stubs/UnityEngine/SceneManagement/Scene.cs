// Stand-in for UnityEngine.SceneManagement.Scene (Unity engine).
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        internal int _handle;
        internal string _name;

        public string name => _name;

        public GameObject[] GetRootGameObjects()
        {
            int handle = _handle;
            return Engine.Objects.Where(go => !go._destroyed && go._transform._parent == null && go._scene == handle).ToArray();
        }
    }
}
