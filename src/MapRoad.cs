/*
 * Lays road marker prefabs along the PathCreator path, evenly spaced by distance, and can clear
 * them again.
 */
using System.Collections;
using PathCreation;
using UnityEngine;

public class MapRoad : MonoBehaviour
{
    public PathCreator PathCreator;
    public GameObject RoadPointPrefab;
    public GameObject RoadPointsHolder;
    public float spacing = 3;

    public void ShowToPoint(Vector2 pos)
    {
        VertexPath path = PathCreator.path;
        // Markers run from the path start up to, but not at, the distance nearest pos. With length
        // 10 and spacing 3, they land at 0, 3, 6 and 9.
        float length = path.GetClosestDistanceAlongPath(pos);

        float currentLength = 0;

        while (currentLength < length)
        {
            Vector3 point = path.GetPointAtDistance(currentLength);
            Instantiate(RoadPointPrefab, point, Quaternion.identity, RoadPointsHolder.transform);
            currentLength += spacing;
        }
    }

    public IEnumerator ShowFromPointToPoint(Vector2 pos1, Vector2 pos2, float time = 2f)
    {
        VertexPath path = PathCreator.path;
        // Starts one spacing past pos1, so no marker repeats the one at pos1.
        float dst = path.GetClosestDistanceAlongPath(pos1) + spacing;
        float length = path.GetClosestDistanceAlongPath(pos2);
        float steps = (length - dst) / spacing;

        // Spreads time over the steps so the run takes about time seconds. With dst 5, length 20
        // and spacing 3: 5 steps, 0.4 s each.
        float timeStep = time / steps;

        while (dst < length)
        {
            Vector3 point = path.GetPointAtDistance(dst);
            Instantiate(RoadPointPrefab, point, Quaternion.identity, RoadPointsHolder.transform);
            dst += spacing;
            yield return new WaitForSeconds(timeStep);
        }
    }

    public void ClearRoadPoints()
    {
        // clear list before building new
        for (int i = RoadPointsHolder.transform.childCount - 1; i >= 0; i--)
        {
            // Walking the children from last to first keeps the remaining indices valid while they
            // are destroyed.
            Destroy(RoadPointsHolder.transform.GetChild(i).gameObject);
        }
    }
}
