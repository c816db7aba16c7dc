// Stand-in for BezierSolution (BezierSpline, BezierPoint): a piecewise cubic Bezier through the child points, sampled for real; nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

namespace BezierSolution
{
    public class BezierSpline : MonoBehaviour
    {
        // The spline's end points are its BezierPoint children, in hierarchy order.
        private List<BezierPoint> Points()
        {
            return new List<BezierPoint>(GetComponentsInChildren<BezierPoint>());
        }

        // Samples the spline in steps of 1/accuracy (clamped to 0.001 .. 0.2, as the asset does)
        // and returns the sampled point nearest worldPos.
        public Vector3 FindNearestPointTo(Vector3 worldPos, float accuracy = 100f)
        {
            List<BezierPoint> points = Points();
            float step = accuracy <= 0f ? 0.2f : Mathf.Clamp(1f / accuracy, 0.001f, 0.2f);
            Vector3 result = Vector3.zero;
            float minDistance = Mathf.Infinity;
            int steps = Mathf.CeilToInt(1f / step);
            for (int i = 0; i <= steps; i++)
            {
                Vector3 point = GetPoint(points, Mathf.Min(i * step, 1f));
                float distance = (worldPos - point).sqrMagnitude;
                if (distance < minDistance)
                {
                    minDistance = distance;
                    result = point;
                }
            }
            return result;
        }

        private Vector3 GetPoint(List<BezierPoint> points, float normalizedT)
        {
            if (points.Count == 0)
            {
                return transform.position;
            }
            if (points.Count == 1)
            {
                return points[0].position;
            }
            if (normalizedT <= 0f)
            {
                return points[0].position;
            }
            if (normalizedT >= 1f)
            {
                return points[points.Count - 1].position;
            }

            float t = normalizedT * (points.Count - 1);
            int startIndex = Mathf.Min((int)t, points.Count - 2);
            int endIndex = startIndex + 1;
            BezierPoint start = points[startIndex];
            BezierPoint end = points[endIndex];

            float localT = t - startIndex;
            float oneMinusLocalT = 1f - localT;
            return oneMinusLocalT * oneMinusLocalT * oneMinusLocalT * start.position
                + 3f * oneMinusLocalT * oneMinusLocalT * localT * start.followingControlPointPosition
                + 3f * oneMinusLocalT * localT * localT * end.precedingControlPointPosition
                + localT * localT * localT * end.position;
        }
    }

    public class BezierPoint : MonoBehaviour
    {
        // Control points in the point's local space; at the point itself (the default) the
        // segment is a straight line.
        public Vector3 precedingControlPointLocalPosition = Vector3.zero;
        public Vector3 followingControlPointLocalPosition = Vector3.zero;

        public Vector3 position
        {
            get { return transform.position; }
        }

        public Vector3 precedingControlPointPosition
        {
            get { return transform.TransformPoint(precedingControlPointLocalPosition); }
        }

        public Vector3 followingControlPointPosition
        {
            get { return transform.TransformPoint(followingControlPointLocalPosition); }
        }
    }
}
