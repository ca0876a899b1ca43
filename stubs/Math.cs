// Stand-in for the Unity engine (the host, not rebuilt here): vectors, colours, rects and the
// Transform, with System.Numerics doing the rotation maths.
using System;
using System.Collections.Generic;
using Q = System.Numerics.Quaternion;
using N = System.Numerics.Vector3;

namespace UnityEngine
{
    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

        public static Vector3 zero => default;
        public static Vector3 up => new Vector3(0, 1, 0);
        public float sqrMagnitude => x * x + y * y + z * z;
        public float magnitude => (float)Math.Sqrt(sqrMagnitude);

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);

        public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
        public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;

        /// <summary>The angle between two directions, 0 to 180 degrees.</summary>
        public static float Angle(Vector3 from, Vector3 to)
        {
            float d = from.magnitude * to.magnitude;
            return d == 0 ? 0 : (float)(Math.Acos(Math.Clamp(Dot(from, to) / d, -1f, 1f)) * 180 / Math.PI);
        }

        internal static Vector3 Of(N v) => new Vector3(v.X, v.Y, v.Z);
        internal N Numerics => new N(x, y, z);
        public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
    }

    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static Vector2 zero => default;
        public override string ToString() => $"({x:F2}, {y:F2})";
    }

    public struct Color32
    {
        public byte r, g, b, a;
        public Color32(byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public override string ToString() => $"RGBA({r}, {g}, {b}, {a})";
    }

    public struct Rect
    {
        public float x, y, width, height;

        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
        public Rect(Rect source) : this(source.x, source.y, source.width, source.height) { }

        // Moving an edge keeps the other edge where it is.
        public float xMin { get => x; set { width -= value - x; x = value; } }
        public float xMax { get => x + width; set => width = value - x; }
    }

    /// <summary>Position and rotation relative to the parent; children follow their parent.</summary>
    public class Transform : Component
    {
        Transform _parent;
        internal readonly List<Transform> children = new List<Transform>();
        N localPosition;
        Q localRotation = Q.Identity;

        /// <summary>
        /// Internal and a System.Numerics quaternion, unlike Unity's public Quaternion property, so
        /// scripts cannot read or set rotation directly.
        /// </summary>
        internal Q rotation
        {
            get => _parent == null ? localRotation : _parent.rotation * localRotation;
            set => localRotation = _parent == null ? value : Q.Inverse(_parent.rotation) * value;
        }

        public Vector3 position
        {
            // Scale is not modelled, so a child's world position is its parent's position plus the
            // rotated local offset. Unity also applies the parent's scale.
            get => Vector3.Of(_parent == null ? localPosition : _parent.position.Numerics + N.Transform(localPosition, _parent.rotation));
            set => localPosition = _parent == null ? value.Numerics : N.Transform(value.Numerics - _parent.position.Numerics, Q.Inverse(_parent.rotation));
        }

        // Setting the parent keeps the world position and rotation.
        public Transform parent
        {
            get => _parent;
            set
            {
                var p = position;
                var r = rotation;
                _parent?.children.Remove(this);
                _parent = value;
                _parent?.children.Add(this);
                position = p;
                rotation = r;
            }
        }

        public Vector3 forward => TransformDirection(new Vector3(0, 0, 1));
        public Vector3 TransformDirection(Vector3 direction) => Vector3.Of(N.Transform(direction.Numerics, rotation));

        /// <summary>Turns by Euler degrees about the local axes: Z, then X, then Y.</summary>
        public void Rotate(float xAngle, float yAngle, float zAngle) =>
            localRotation *= Turn(N.UnitY, yAngle) * Turn(N.UnitX, xAngle) * Turn(N.UnitZ, zAngle);
        public void Rotate(Vector3 eulers) => Rotate(eulers.x, eulers.y, eulers.z);

        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            var turn = Turn(axis.Numerics, angle);
            position = Vector3.Of(point.Numerics + N.Transform((position - point).Numerics, turn));
            rotation = turn * rotation;
        }

        // Faces a direction in the horizontal plane.
        internal void Face(Vector3 direction) => rotation = Q.CreateFromAxisAngle(N.UnitY, (float)Math.Atan2(direction.x, direction.z));

        static Q Turn(N axis, float degrees) => Q.CreateFromAxisAngle(N.Normalize(axis), degrees * (float)Math.PI / 180);
    }
}
