using System;
using System.Collections.Generic;
using UnityEngine;

namespace game
{
    /// <summary>
    /// Points (local to this object) joined by edges: the level's road network for CWaypoints, or a
    /// route for a character.
    /// </summary>
    public class Graph : MonoBehaviour
    {
        [Serializable]
        public class GraphPoint
        {
            public Vector3 Point;
            public string Property = "";
        }

        [Serializable]
        public class GraphEdge
        {
            public int Start;
            public int End;
        }

        public List<GraphPoint> Points = new List<GraphPoint>();
        public List<GraphEdge> Edges = new List<GraphEdge>();
    }
}
