// Stand-in for DOTween: the path a DOPath/DOLocalPath tween follows (Path) and its options type
// (PathOptions, named by callers as the third type of TweenerCore).
using UnityEngine;

namespace DG.Tweening.Plugins.Core.PathCore
{
    public class Path
    {
        readonly PathType _type;
        readonly Vector3[] _points;
        readonly float[] _lengths;   // distance from the first point to each point
        readonly float _length;

        internal Path(PathType type, Vector3[] points)
        {
            _type = type;
            _points = points;
            _lengths = new float[points.Length];
            for (int i = 1; i < points.Length; i++)
            {
                _lengths[i] = _lengths[i - 1] + (points[i] - points[i - 1]).magnitude;
            }
            _length = _lengths[points.Length - 1];
        }

        // The point at fraction t of the way, measured along the straight lines between the
        // points.
        internal Vector3 Evaluate(float t)
        {
            int n = _points.Length;
            if (n == 1 || _length <= 0f) return _points[n - 1];
            float d = Mathf.Clamp01(t) * _length;
            int i = 1;
            while (i < n - 1 && _lengths[i] < d) i++;
            float seg = _lengths[i] - _lengths[i - 1];
            float u = seg > 0f ? (d - _lengths[i - 1]) / seg : 1f;
            Vector3 p1 = _points[i - 1];
            Vector3 p2 = _points[i];
            if (_type == PathType.Linear) return p1 + (p2 - p1) * u;
            Vector3 p0 = i >= 2 ? _points[i - 2] : p1;
            Vector3 p3 = i + 1 < n ? _points[i + 1] : p2;
            float u2 = u * u;
            float u3 = u2 * u;
            return 0.5f * (2f * p1 + (p2 - p0) * u + (2f * p0 - 5f * p1 + 4f * p2 - p3) * u2 + (3f * p1 - p0 - 3f * p2 + p3) * u3);
        }
    }
}

namespace DG.Tweening.Plugins.Options
{
    public struct PathOptions
    {
    }
}
