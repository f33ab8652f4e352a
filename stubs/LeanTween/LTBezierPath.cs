// Stand-in for LeanTween's paths: LTBezierPath (cubic curves from groups of 4 points) and LeanTweenPath (a path of node transforms).
using System.Collections.Generic;
using UnityEngine;

public class LTBezierPath
{
    readonly Vector3[] mPoints;

    /// <summary>Each group of 4 points is one curve: start, two control points, end.</summary>
    public LTBezierPath(Vector3[] pts)
    {
        mPoints = pts;
    }

    /// <summary>The point at ratio 0..1 along the whole path, each curve taking an equal share.</summary>
    public Vector3 point(float ratio)
    {
        int curves = mPoints.Length / 4;
        float scaled = Mathf.Clamp01(ratio) * curves;
        int i = Mathf.Min((int)scaled, curves - 1);
        float t = scaled - i;
        float u = 1f - t;
        Vector3 p0 = mPoints[i * 4], p1 = mPoints[i * 4 + 1], p2 = mPoints[i * 4 + 2], p3 = mPoints[i * 4 + 3];
        return p0 * (u * u * u) + p1 * (3f * u * u * t) + p2 * (3f * u * t * t) + p3 * (t * t * t);
    }
}

public class LeanTweenPath : MonoBehaviour
{
    public Transform[] pts;

    // The path's nodes: pts as set, else the child transforms.
    Transform[] nodes()
    {
        if (pts != null && pts.Length > 0) return pts;
        var children = new List<Transform>();
        for (int i = 0; i < transform.childCount; i++) children.Add(transform.GetChild(i));
        pts = children.ToArray();
        return pts;
    }

    /// <summary>World positions of the nodes, in path order.</summary>
    public Vector3[] vec3
    {
        get
        {
            Transform[] n = nodes();
            var result = new Vector3[n.Length];
            for (int i = 0; i < n.Length; i++) result[i] = n[i].position;
            return result;
        }
    }

    public Transform getLastNode()
    {
        Transform[] n = nodes();
        return n[n.Length - 1];
    }

    public void reverse()
    {
        System.Array.Reverse(nodes());
    }
}
