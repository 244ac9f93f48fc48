// Stand-in for UnityEngine.Rect, Bounds, AnimationCurve, Keyframe and LayerMask (Unity engine).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    [Serializable]
    public struct Rect : IEquatable<Rect>
    {
        private float _x;
        private float _y;
        private float _width;
        private float _height;

        public Rect(float x, float y, float width, float height) { _x = x; _y = y; _width = width; _height = height; }
        public Rect(Vector2 position, Vector2 size) : this(position.x, position.y, size.x, size.y) { }

        public static Rect zero { get { return new Rect(0f, 0f, 0f, 0f); } }

        public float x { get { return _x; } set { _x = value; } }
        public float y { get { return _y; } set { _y = value; } }
        public float width { get { return _width; } set { _width = value; } }
        public float height { get { return _height; } set { _height = value; } }
        public Vector2 position { get { return new Vector2(_x, _y); } set { _x = value.x; _y = value.y; } }
        public Vector2 size { get { return new Vector2(_width, _height); } set { _width = value.x; _height = value.y; } }
        public Vector2 center { get { return new Vector2(_x + _width / 2f, _y + _height / 2f); } }
        public Vector2 min { get { return new Vector2(xMin, yMin); } }
        public Vector2 max { get { return new Vector2(xMax, yMax); } }
        /// <summary>
        /// The min and max edges take the smaller and larger of the two ends, so a negative width
        /// or height swaps them. In Unity, xMin is x and xMax is x plus width. For x 10 and width
        /// -4, this stub gives xMin 6 and xMax 10, where Unity gives 10 and 6, so Contains and
        /// Overlaps differ for such rects.
        /// </summary>
        public float xMin { get { return Math.Min(_x, _x + _width); } }
        public float yMin { get { return Math.Min(_y, _y + _height); } }
        public float xMax { get { return Math.Max(_x, _x + _width); } }
        public float yMax { get { return Math.Max(_y, _y + _height); } }

        public bool Contains(Vector2 p) { return p.x >= xMin && p.x < xMax && p.y >= yMin && p.y < yMax; }
        public bool Contains(Vector3 p) { return Contains(new Vector2(p.x, p.y)); }

        public bool Overlaps(Rect o) { return o.xMax > xMin && o.xMin < xMax && o.yMax > yMin && o.yMin < yMax; }

        public static bool operator ==(Rect a, Rect b) { return a.Equals(b); }
        public static bool operator !=(Rect a, Rect b) { return !a.Equals(b); }

        public bool Equals(Rect o) { return _x.Equals(o._x) && _y.Equals(o._y) && _width.Equals(o._width) && _height.Equals(o._height); }
        public override bool Equals(object obj) { return obj is Rect && Equals((Rect)obj); }
        public override int GetHashCode() { return HashCode.Combine(_x, _y, _width, _height); }
        /// <summary>
        /// The floats are printed with their default formatting, whereas Unity's Rect.ToString
        /// shows two decimals.
        /// </summary>
        public override string ToString() { return "(x:" + _x + ", y:" + _y + ", width:" + _width + ", height:" + _height + ")"; }
    }

    [Serializable]
    public struct Bounds : IEquatable<Bounds>
    {
        private Vector3 _center;
        private Vector3 _extents;

        public Bounds(Vector3 center, Vector3 size) { _center = center; _extents = size * 0.5f; }

        public Vector3 center { get { return _center; } set { _center = value; } }
        public Vector3 size { get { return _extents * 2f; } set { _extents = value * 0.5f; } }
        public Vector3 extents { get { return _extents; } set { _extents = value; } }
        public Vector3 min { get { return _center - _extents; } set { SetMinMax(value, max); } }
        public Vector3 max { get { return _center + _extents; } set { SetMinMax(min, value); } }

        public void SetMinMax(Vector3 min, Vector3 max)
        {
            _extents = (max - min) * 0.5f;
            _center = min + _extents;
        }

        public void Encapsulate(Vector3 p) { SetMinMax(Vector3.Min(min, p), Vector3.Max(max, p)); }
        public void Encapsulate(Bounds b) { Encapsulate(b.min); Encapsulate(b.max); }

        public bool Contains(Vector3 p)
        {
            Vector3 a = min;
            Vector3 b = max;
            return p.x >= a.x && p.x <= b.x && p.y >= a.y && p.y <= b.y && p.z >= a.z && p.z <= b.z;
        }

        public bool Intersects(Bounds o)
        {
            Vector3 a = min;
            Vector3 b = max;
            Vector3 oa = o.min;
            Vector3 ob = o.max;
            return a.x <= ob.x && b.x >= oa.x && a.y <= ob.y && b.y >= oa.y && a.z <= ob.z && b.z >= oa.z;
        }

        public static bool operator ==(Bounds a, Bounds b) { return a.center == b.center && a.extents == b.extents; }
        public static bool operator !=(Bounds a, Bounds b) { return !(a == b); }

        public bool Equals(Bounds o) { return _center.Equals(o._center) && _extents.Equals(o._extents); }
        public override bool Equals(object obj) { return obj is Bounds && Equals((Bounds)obj); }
        public override int GetHashCode() { return HashCode.Combine(_center, _extents); }
        public override string ToString() { return "Center: " + _center + ", Extents: " + _extents; }
    }

    [Serializable]
    public struct Keyframe
    {
        public float time;
        public float value;
        public float inTangent;
        public float outTangent;

        public Keyframe(float time, float value) { this.time = time; this.value = value; inTangent = 0f; outTangent = 0f; }

        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            this.time = time;
            this.value = value;
            this.inTangent = inTangent;
            this.outTangent = outTangent;
        }
    }

    [Serializable]
    public class AnimationCurve
    {
        private List<Keyframe> _keys = new List<Keyframe>();

        public AnimationCurve() { }

        public AnimationCurve(params Keyframe[] keys)
        {
            _keys = new List<Keyframe>(keys ?? new Keyframe[0]);
            _keys.Sort((a, b) => a.time.CompareTo(b.time));
        }

        public Keyframe[] keys
        {
            get { return _keys.ToArray(); }
            set
            {
                _keys = new List<Keyframe>(value ?? new Keyframe[0]);
                _keys.Sort((a, b) => a.time.CompareTo(b.time));
            }
        }

        public int length { get { return _keys.Count; } }

        public Keyframe this[int index] { get { return _keys[index]; } }

        /// <summary>
        /// A key at a time the curve already holds is added again, and the index of the first key
        /// at that time is returned. Unity refuses the key and returns -1.
        /// </summary>
        public int AddKey(float time, float value)
        {
            _keys.Add(new Keyframe(time, value));
            _keys.Sort((a, b) => a.time.CompareTo(b.time));
            return _keys.FindIndex(k => k.time == time);
        }

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            float tangent = timeEnd != timeStart ? (valueEnd - valueStart) / (timeEnd - timeStart) : 0f;
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, tangent), new Keyframe(timeEnd, valueEnd, tangent, 0f));
        }

        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, 0f), new Keyframe(timeEnd, valueEnd, 0f, 0f));
        }

        public float Evaluate(float time)
        {
            if (_keys.Count == 0)
            {
                return 0f;
            }
            if (time <= _keys[0].time)
            {
                return _keys[0].value;
            }
            Keyframe last = _keys[_keys.Count - 1];
            if (time >= last.time)
            {
                return last.value;
            }
            for (int i = 0; i < _keys.Count - 1; i++)
            {
                Keyframe k0 = _keys[i];
                Keyframe k1 = _keys[i + 1];
                if (time >= k0.time && time <= k1.time)
                {
                    // Cubic Hermite between the two keys.
                    float dt = k1.time - k0.time;
                    if (dt <= 0f)
                    {
                        return k1.value;
                    }
                    float t = (time - k0.time) / dt;
                    float t2 = t * t;
                    float t3 = t2 * t;
                    float h00 = 2f * t3 - 3f * t2 + 1f;
                    float h10 = t3 - 2f * t2 + t;
                    float h01 = -2f * t3 + 3f * t2;
                    float h11 = t3 - t2;
                    if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent))
                    {
                        return k0.value;
                    }
                    return h00 * k0.value + h10 * dt * k0.outTangent + h01 * k1.value + h11 * dt * k1.inTangent;
                }
            }
            return last.value;
        }
    }

    [Serializable]
    public struct LayerMask
    {
        private static readonly string[] _names = BuildNames();

        private int _mask;

        public int value { get { return _mask; } set { _mask = value; } }

        /// <summary>
        /// The layer names come from this fixed table. Unity reads user layers from the project's
        /// Tags and Layers settings, so any other layer name gives -1 and an empty string here.
        /// </summary>
        private static string[] BuildNames()
        {
            string[] n = new string[32];
            n[0] = "Default";
            n[1] = "TransparentFX";
            n[2] = "Ignore Raycast";
            n[4] = "Water";
            n[5] = "UI";
            n[8] = "Image";
            n[9] = "Border";
            n[10] = "Symbol";
            n[11] = "Background";
            n[12] = "Screenshot";
            n[13] = "LayerImage";
            return n;
        }

        public static int NameToLayer(string layerName)
        {
            for (int i = 0; i < _names.Length; i++)
            {
                if (_names[i] != null && _names[i] == layerName)
                {
                    return i;
                }
            }
            return -1;
        }

        public static string LayerToName(int layer)
        {
            return layer >= 0 && layer < 32 && _names[layer] != null ? _names[layer] : "";
        }

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string n in layerNames ?? new string[0])
            {
                int l = NameToLayer(n);
                if (l >= 0)
                {
                    mask |= 1 << l;
                }
            }
            return mask;
        }

        public static implicit operator int(LayerMask mask) { return mask._mask; }

        public static implicit operator LayerMask(int intVal)
        {
            LayerMask m;
            m._mask = intVal;
            return m;
        }
    }
}
