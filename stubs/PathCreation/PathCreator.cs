// Stand-in for PathCreation.PathCreator (Path Creator asset).
using UnityEngine;

namespace PathCreation
{
    public class PathCreator : MonoBehaviour
    {
        // The host sets the path (the asset builds it from its editor data).
        public VertexPath path { get; set; }
    }
}
