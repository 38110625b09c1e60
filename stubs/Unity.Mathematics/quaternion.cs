// Stand-in for Unity.Mathematics (com.unity.mathematics): only what this project calls.
#pragma warning disable CS8981
using System;

namespace Unity.Mathematics
{
    [Serializable]
    public struct quaternion
    {
        // (x, y, z) vector part, w scalar part.
        public float4 value;

        public static readonly quaternion identity = new quaternion(0, 0, 0, 1);

        public quaternion(float x, float y, float z, float w) { value = new float4(x, y, z, w); }
        public quaternion(float4 value) { this.value = value; }

        public static implicit operator quaternion(UnityEngine.Quaternion q) => new quaternion(q.x, q.y, q.z, q.w);
        public static implicit operator UnityEngine.Quaternion(quaternion q) => new UnityEngine.Quaternion(q.value.x, q.value.y, q.value.z, q.value.w);

        public static quaternion AxisAngle(float3 axis, float angle)
        {
            float s = MathF.Sin(angle * 0.5f);
            return new quaternion(new float4(axis * s, MathF.Cos(angle * 0.5f)));
        }

        // Default order ZXY: rotates around Z, then X, then Y (angles in radians).
        public static quaternion Euler(float3 xyz)
        {
            var qx = AxisAngle(new float3(1, 0, 0), xyz.x);
            var qy = AxisAngle(new float3(0, 1, 0), xyz.y);
            var qz = AxisAngle(new float3(0, 0, 1), xyz.z);
            return math.mul(qy, math.mul(qx, qz));
        }

        public static quaternion Euler(float x, float y, float z) => Euler(new float3(x, y, z));

        // Inputs are assumed unit length and not collinear.
        public static quaternion LookRotation(float3 forward, float3 up)
        {
            var f = math.normalize(forward);
            var t = math.normalize(math.cross(up, f));
            return FromAxes(t, math.cross(f, t), f);
        }

        // Identity when a vector is degenerate or the two are collinear.
        public static quaternion LookRotationSafe(float3 forward, float3 up)
        {
            float fl = math.length(forward), ul = math.length(up);
            if (!(fl > 1e-30f && ul > 1e-30f) || float.IsInfinity(fl) || float.IsInfinity(ul)) return identity;
            var f = forward / fl;
            var t = math.cross(up / ul, f);
            float tl = math.length(t);
            // Gives identity once the sine of the angle between the unit vectors is at most 1e-6.
            // Unity's cut-off is on squared lengths near 1e-35, so nearly collinear inputs that
            // Unity still turns into a rotation give identity in this stub.
            if (!(tl > 1e-6f)) return identity;
            t /= tl;
            return FromAxes(t, math.cross(f, t), f);
        }

        // Rotation whose matrix has the columns right, up, forward.
        static quaternion FromAxes(float3 r, float3 u, float3 f)
        {
            float trace = r.x + u.y + f.z;
            float4 q;
            if (trace > 0f)
            {
                float s = MathF.Sqrt(trace + 1f) * 2f;
                q = new float4((u.z - f.y) / s, (f.x - r.z) / s, (r.y - u.x) / s, s * 0.25f);
            }
            else if (r.x > u.y && r.x > f.z)
            {
                float s = MathF.Sqrt(1f + r.x - u.y - f.z) * 2f;
                q = new float4(s * 0.25f, (u.x + r.y) / s, (f.x + r.z) / s, (u.z - f.y) / s);
            }
            else if (u.y > f.z)
            {
                float s = MathF.Sqrt(1f + u.y - r.x - f.z) * 2f;
                q = new float4((u.x + r.y) / s, s * 0.25f, (f.y + u.z) / s, (f.x - r.z) / s);
            }
            else
            {
                float s = MathF.Sqrt(1f + f.z - r.x - u.y) * 2f;
                q = new float4((f.x + r.z) / s, (f.y + u.z) / s, s * 0.25f, (r.y - u.x) / s);
            }
            return math.normalize(new quaternion(q));
        }

        public override string ToString() => $"quaternion({value.x}f, {value.y}f, {value.z}f, {value.w}f)";
    }
}
