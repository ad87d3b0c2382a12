// Stand-in for the asset-store spline package (Spline and SplineNode components). The path runs straight
// from node to node (a polyline, no curve smoothing); parameter t in 0..1 is the fraction of its length.
// Like the package, a Spline keeps its own list of nodes, so nodes moved elsewhere (MovingPlatform.Awake
// reparents them) still shape it; an empty list is filled from the SplineNode children in child order.
using System.Collections.Generic;
using UnityEngine;

public class SplineNode : MonoBehaviour
{
}

public class Spline : MonoBehaviour
{
    public List<SplineNode> splineNodesArray = new List<SplineNode>();

    public void Awake() => CollectNodes();

    public Vector3 GetPositionOnSpline(float t) =>
        Locate(t, out Vector3 from, out Vector3 to, out float f) ? Vector3.Lerp(from, to, f) : from;

    public Quaternion GetOrientationOnSpline(float t) =>
        Locate(t, out Vector3 from, out Vector3 to, out _) ? Quaternion.LookRotation(to - from) : Quaternion.identity;

    private void CollectNodes()
    {
        if (splineNodesArray.Count > 0) return;
        for (int i = 0; i < transform.childCount; i++)
        {
            SplineNode node = transform.GetChild(i).GetComponent<SplineNode>();
            if (node != null) splineNodesArray.Add(node);
        }
    }

    // Finds the segment holding t (by arc length); false when the path has no length.
    private bool Locate(float t, out Vector3 from, out Vector3 to, out float fraction)
    {
        CollectNodes();
        List<Vector3> points = new List<Vector3>();
        foreach (SplineNode node in splineNodesArray)
            if (node != null) points.Add(node.transform.position);
        from = to = points.Count > 0 ? points[0] : transform.position;
        fraction = 0f;
        float total = 0f;
        for (int i = 1; i < points.Count; i++) total += Vector3.Distance(points[i - 1], points[i]);
        if (total <= 0f) return false;
        float distance = System.Math.Clamp(t, 0f, 1f) * total;
        for (int i = 1; i < points.Count; i++)
        {
            float length = Vector3.Distance(points[i - 1], points[i]);
            if (length <= 0f) continue;
            from = points[i - 1];
            to = points[i];
            fraction = System.Math.Min(distance / length, 1f);
            if (distance <= length) break;
            distance -= length;
        }
        return true;
    }
}
