// Stand-in for XNA 3.1: math types (row vectors, right-handed), computed through System.Numerics.
using System;
using System.Runtime.CompilerServices;
using Num = System.Numerics;

namespace Microsoft.Xna.Framework
{
    public struct Vector2
    {
        public float X, Y;
        public Vector2(float x, float y) { X = x; Y = y; }
        public Vector2(float value) { X = Y = value; }
        public static Vector2 Zero { get { return new Vector2(); } }
        public float Length() { return (float)Math.Sqrt(X * X + Y * Y); }
        public static float Distance(Vector2 a, Vector2 b) { return (a - b).Length(); }
        public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.X + b.X, a.Y + b.Y); }
        public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.X - b.X, a.Y - b.Y); }
        public static Vector2 operator -(Vector2 a) { return new Vector2(-a.X, -a.Y); }
        public static Vector2 operator *(Vector2 a, float s) { return new Vector2(a.X * s, a.Y * s); }
    }

    public struct Vector3
    {
        public float X, Y, Z;
        public Vector3(float x, float y, float z) { X = x; Y = y; Z = z; }
        public Vector3(float value) { X = Y = Z = value; }
        public static Vector3 Zero { get { return new Vector3(); } }
        public static Vector3 One { get { return new Vector3(1); } }
        public static Vector3 UnitX { get { return new Vector3(1, 0, 0); } }
        public static Vector3 Up { get { return new Vector3(0, 1, 0); } }
        public static Vector3 Down { get { return new Vector3(0, -1, 0); } }
        public static Vector3 Left { get { return new Vector3(-1, 0, 0); } }
        public static Vector3 Right { get { return new Vector3(1, 0, 0); } }
        public static Vector3 Forward { get { return new Vector3(0, 0, -1); } }
        public static Vector3 Backward { get { return new Vector3(0, 0, 1); } }

        public float Length() { return (float)Math.Sqrt(LengthSquared()); }
        public float LengthSquared() { return X * X + Y * Y + Z * Z; }
        public void Normalize() { this = this / Length(); }
        public static Vector3 Normalize(Vector3 v) { v.Normalize(); return v; }
        public static void Normalize(ref Vector3 v, out Vector3 result) { result = Normalize(v); }
        public static float Distance(Vector3 a, Vector3 b) { return (a - b).Length(); }
        public static float Dot(Vector3 a, Vector3 b) { return a.X * b.X + a.Y * b.Y + a.Z * b.Z; }
        public static Vector3 Cross(Vector3 a, Vector3 b) { return N.V(Num.Vector3.Cross(N.V(a), N.V(b))); }
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) { return a + (b - a) * t; }
        public static Vector3 Transform(Vector3 v, Matrix m) { return N.V(Num.Vector3.Transform(N.V(v), N.M(m))); }
        public static Vector3 Transform(Vector3 v, Quaternion q) { return N.V(Num.Vector3.Transform(N.V(v), new Num.Quaternion(q.X, q.Y, q.Z, q.W))); }

        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.X + b.X, a.Y + b.Y, a.Z + b.Z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.X - b.X, a.Y - b.Y, a.Z - b.Z); }
        public static Vector3 operator -(Vector3 a) { return new Vector3(-a.X, -a.Y, -a.Z); }
        public static Vector3 operator *(Vector3 a, float s) { return new Vector3(a.X * s, a.Y * s, a.Z * s); }
        public static Vector3 operator *(float s, Vector3 a) { return a * s; }
        public static Vector3 operator /(Vector3 a, float s) { return new Vector3(a.X / s, a.Y / s, a.Z / s); }
        public static bool operator ==(Vector3 a, Vector3 b) { return a.X == b.X && a.Y == b.Y && a.Z == b.Z; }
        public static bool operator !=(Vector3 a, Vector3 b) { return !(a == b); }
        public override bool Equals(object o) { return o is Vector3 && (Vector3)o == this; }
        public override int GetHashCode() { return HashCode.Combine(X, Y, Z); }
    }

    public struct Vector4
    {
        public float X, Y, Z, W;
        public Vector4(float x, float y, float z, float w) { X = x; Y = y; Z = z; W = w; }
    }

    public struct Quaternion
    {
        public float X, Y, Z, W;
        public static Quaternion CreateFromYawPitchRoll(float yaw, float pitch, float roll)
        {
            Num.Quaternion q = Num.Quaternion.CreateFromYawPitchRoll(yaw, pitch, roll);
            return new Quaternion { X = q.X, Y = q.Y, Z = q.Z, W = q.W };
        }
    }

    // Field order matches System.Numerics.Matrix4x4, so the two are reinterpreted in place.
    public struct Matrix
    {
        public float M11, M12, M13, M14, M21, M22, M23, M24, M31, M32, M33, M34, M41, M42, M43, M44;
        public Matrix(float m11, float m12, float m13, float m14, float m21, float m22, float m23, float m24,
            float m31, float m32, float m33, float m34, float m41, float m42, float m43, float m44)
        {
            this = N.M(new Num.Matrix4x4(m11, m12, m13, m14, m21, m22, m23, m24, m31, m32, m33, m34, m41, m42, m43, m44));
        }
        public static Matrix Identity { get { return N.M(Num.Matrix4x4.Identity); } }
        public static Matrix CreateRotationX(float a) { return N.M(Num.Matrix4x4.CreateRotationX(a)); }
        public static Matrix CreateRotationY(float a) { return N.M(Num.Matrix4x4.CreateRotationY(a)); }
        public static Matrix CreateRotationZ(float a) { return N.M(Num.Matrix4x4.CreateRotationZ(a)); }
        public static Matrix CreateScale(float s) { return N.M(Num.Matrix4x4.CreateScale(s)); }
        public static Matrix CreateScale(Vector3 s) { return N.M(Num.Matrix4x4.CreateScale(N.V(s))); }
        public static Matrix CreateTranslation(Vector3 t) { return N.M(Num.Matrix4x4.CreateTranslation(N.V(t))); }
        public static Matrix CreateLookAt(Vector3 camera, Vector3 target, Vector3 up) { return N.M(Num.Matrix4x4.CreateLookAt(N.V(camera), N.V(target), N.V(up))); }
        public static Matrix CreatePerspectiveFieldOfView(float fov, float aspect, float near, float far) { return N.M(Num.Matrix4x4.CreatePerspectiveFieldOfView(fov, aspect, near, far)); }
        public static Matrix Invert(Matrix m) { Num.Matrix4x4 r; Num.Matrix4x4.Invert(N.M(m), out r); return N.M(r); }
        public static Matrix operator *(Matrix a, Matrix b) { return N.M(N.M(a) * N.M(b)); }
    }

    public static class MathHelper
    {
        public const float Pi = (float)Math.PI;
        public const float TwoPi = (float)(Math.PI * 2);
        public const float PiOver2 = (float)(Math.PI / 2);
        public const float PiOver4 = (float)(Math.PI / 4);
        public static float ToRadians(float degrees) { return degrees * (Pi / 180); }
        public static float Lerp(float a, float b, float t) { return a + (b - a) * t; }
        /// <summary>
        /// When min is greater than max this returns max, unlike XNA's MathHelper.Clamp, which
        /// applies max first and min last and so returns min; with min 5 and max 2, a v of 3 gives
        /// 2 here but 5 in XNA.
        /// </summary>
        public static float Clamp(float v, float min, float max) { return Math.Min(Math.Max(v, min), max); }
        public static float WrapAngle(float a)
        {
            a = (float)Math.IEEERemainder(a, TwoPi);
            return a <= -Pi ? a + TwoPi : a > Pi ? a - TwoPi : a;
        }
    }

    public struct BoundingSphere
    {
        public Vector3 Center;
        public float Radius;
        public BoundingSphere(Vector3 center, float radius) { Center = center; Radius = radius; }
    }

    public struct Rectangle
    {
        public int X, Y, Width, Height;
        public Rectangle(int x, int y, int width, int height) { X = x; Y = y; Width = width; Height = height; }
    }

    static class N
    {
        internal static Num.Vector3 V(Vector3 v) { return new Num.Vector3(v.X, v.Y, v.Z); }
        internal static Vector3 V(Num.Vector3 v) { return new Vector3(v.X, v.Y, v.Z); }
        internal static Num.Matrix4x4 M(Matrix m) { return Unsafe.As<Matrix, Num.Matrix4x4>(ref m); }
        internal static Matrix M(Num.Matrix4x4 m) { return Unsafe.As<Num.Matrix4x4, Matrix>(ref m); }
    }
}
