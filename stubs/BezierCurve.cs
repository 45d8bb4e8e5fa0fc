// Small replacement for the BezierCurve add-on component, written from its caller (FollowBezier).
// The host sets the control points, local to the curve's transform: anchor, handle, handle,
// anchor, ... and, for a closed curve, two more handles leading back to the first anchor.
using UnityEngine;

public class BezierCurve : MonoBehaviour
{
    private const int kSamplesPerSegment = 32;

    public Vector3[] controlPoints = new Vector3[0];
    public bool close;

    private int SegmentCount => close ? controlPoints.Length / 3 : (controlPoints.Length - 1) / 3;

    public float length
    {
        get
        {
            float total = 0f;
            for (int i = 0; i < SegmentCount; i++)
            {
                total += GetSegmentLength(i);
            }
            return total;
        }
    }

    // t runs from 0 to 1 over the whole curve, in proportion to the length travelled.
    public Vector3 GetPointAt(float t)
    {
        float remaining = Mathf.Clamp01(t) * length;
        int last = SegmentCount - 1;
        for (int i = 0; i < last; i++)
        {
            float segmentLength = GetSegmentLength(i);
            if (remaining <= segmentLength)
            {
                return transform.TransformPoint(GetSegmentPoint(i, remaining / segmentLength));
            }
            remaining -= segmentLength;
        }
        float lastLength = GetSegmentLength(last);
        return transform.TransformPoint(GetSegmentPoint(last, lastLength > 0f ? Mathf.Clamp01(remaining / lastLength) : 1f));
    }

    private float GetSegmentLength(int segment)
    {
        float total = 0f;
        Vector3 previous = GetSegmentPoint(segment, 0f);
        for (int i = 1; i <= kSamplesPerSegment; i++)
        {
            Vector3 point = GetSegmentPoint(segment, i / (float)kSamplesPerSegment);
            total += (Vector3.Scale(point - previous, transform.localScale)).magnitude;
            previous = point;
        }
        return total;
    }

    private Vector3 GetSegmentPoint(int segment, float t)
    {
        Vector3 p0 = controlPoints[3 * segment];
        Vector3 p1 = controlPoints[3 * segment + 1];
        Vector3 p2 = controlPoints[3 * segment + 2];
        Vector3 p3 = controlPoints[(3 * segment + 3) % controlPoints.Length];
        float u = 1f - t;
        return u * u * u * p0 + 3f * u * u * t * p1 + 3f * u * t * t * p2 + t * t * t * p3;
    }
}
