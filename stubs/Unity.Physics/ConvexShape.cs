// Stand-in for Unity Physics (Unity.Physics): the shape queries behind CollisionWorld (stand-in only).
using System;
using Unity.Mathematics;

namespace Unity.Physics
{
    /// <summary>A box, cylinder (axis local Z) or sphere placed in world space.</summary>
    internal struct ConvexShape
    {
        public ColliderType Type;
        public float3 Origin;
        public quaternion Orientation;
        public float3 HalfExtents; // box
        public float Radius;       // cylinder, sphere
        public float HalfHeight;   // cylinder

        public static unsafe ConvexShape FromCollider(Collider* collider, RigidTransform body)
        {
            var shape = new ConvexShape { Type = collider->Type };
            switch (collider->Type)
            {
                case ColliderType.Box:
                    var box = ((BoxCollider*)collider)->Geometry;
                    shape.Place(body, box.Center, box.Orientation);
                    // Boxes and cylinders have sharp edges here, while Unity's geometry carries a
                    // bevel radius that rounds them, so results near corners and edges can differ.
                    shape.HalfExtents = box.Size * 0.5f;
                    break;
                case ColliderType.Cylinder:
                    var cylinder = ((CylinderCollider*)collider)->Geometry;
                    shape.Place(body, cylinder.Center, cylinder.Orientation);
                    shape.Radius = cylinder.Radius;
                    shape.HalfHeight = cylinder.Height * 0.5f;
                    break;
                case ColliderType.Sphere:
                    var sphere = ((SphereCollider*)collider)->Geometry;
                    shape.Place(body, sphere.Center, quaternion.identity);
                    shape.Radius = sphere.Radius;
                    break;
                default:
                    throw new NotSupportedException($"Collider type {collider->Type} is not supported.");
            }
            return shape;
        }

        void Place(RigidTransform body, float3 center, quaternion orientation)
        {
            Origin = body.pos + math.mul(body.rot, center);
            Orientation = math.mul(body.rot, orientation);
        }

        float3 ToLocal(float3 direction)
        {
            var q = Orientation.value;
            return math.mul(new quaternion(-q.x, -q.y, -q.z, q.w), direction);
        }

        /// <summary>The farthest point of the shape along a world direction, grown by inflate.</summary>
        public float3 Support(float3 direction, float inflate)
        {
            var grow = inflate > 0f ? math.normalizesafe(direction) * inflate : float3.zero;
            if (Type == ColliderType.Sphere)
                return Origin + math.normalizesafe(direction) * Radius + grow;
            var d = ToLocal(direction);
            float3 p;
            if (Type == ColliderType.Box)
                p = new float3(d.x >= 0 ? HalfExtents.x : -HalfExtents.x, d.y >= 0 ? HalfExtents.y : -HalfExtents.y,
                    d.z >= 0 ? HalfExtents.z : -HalfExtents.z);
            else
            {
                float radial = math.sqrt(d.x * d.x + d.y * d.y);
                p = radial > 1e-9f ? new float3(d.x / radial * Radius, d.y / radial * Radius, 0f) : float3.zero;
                p.z = d.z >= 0 ? HalfHeight : -HalfHeight;
            }
            return Origin + math.mul(Orientation, p) + grow;
        }

        /// <summary>The point of the shape nearest a world point: the point itself when it lies inside.</summary>
        public float3 Closest(float3 point)
        {
            if (Type == ColliderType.Sphere)
                return math.length(point - Origin) <= Radius ? point : Origin + math.normalizesafe(point - Origin) * Radius;
            var p = ToLocal(point - Origin);
            if (Type == ColliderType.Box)
                p = new float3(Math.Clamp(p.x, -HalfExtents.x, HalfExtents.x), Math.Clamp(p.y, -HalfExtents.y, HalfExtents.y),
                    Math.Clamp(p.z, -HalfExtents.z, HalfExtents.z));
            else
            {
                float radial = math.sqrt(p.x * p.x + p.y * p.y);
                if (radial > Radius)
                {
                    p.x *= Radius / radial;
                    p.y *= Radius / radial;
                }
                p.z = Math.Clamp(p.z, -HalfHeight, HalfHeight);
            }
            return Origin + math.mul(Orientation, p);
        }

        /// <summary>First entry of the segment start..end into the shape; a segment starting inside does not hit.</summary>
        public bool Raycast(float3 start, float3 end, out float fraction)
        {
            var o = ToLocal(start - Origin);
            var d = ToLocal(end - start);
            float tIn = float.NegativeInfinity, tOut = float.PositiveInfinity;
            bool ok;
            if (Type == ColliderType.Sphere)
                ok = Circle(o, d, Radius, new float3(1, 1, 1), ref tIn, ref tOut);
            else if (Type == ColliderType.Box)
                ok = Slab(o.x, d.x, HalfExtents.x, ref tIn, ref tOut)
                     && Slab(o.y, d.y, HalfExtents.y, ref tIn, ref tOut)
                     && Slab(o.z, d.z, HalfExtents.z, ref tIn, ref tOut);
            else
                ok = Circle(o, d, Radius, new float3(1, 1, 0), ref tIn, ref tOut)
                     && Slab(o.z, d.z, HalfHeight, ref tIn, ref tOut);
            fraction = tIn;
            return ok && tIn <= tOut && tIn >= 0f && tIn <= 1f;
        }

        static bool Slab(float o, float d, float half, ref float tIn, ref float tOut)
        {
            if (MathF.Abs(d) < 1e-12f) return MathF.Abs(o) <= half;
            float t1 = (-half - o) / d, t2 = (half - o) / d;
            if (t1 > t2) (t1, t2) = (t2, t1);
            tIn = MathF.Max(tIn, t1);
            tOut = MathF.Min(tOut, t2);
            return true;
        }

        // The quadric |mask * (o + t d)| = r: a sphere for mask (1,1,1), the side of a Z cylinder for (1,1,0).
        static bool Circle(float3 o, float3 d, float r, float3 mask, ref float tIn, ref float tOut)
        {
            o *= mask;
            d *= mask;
            float a = math.dot(d, d), b = 2f * math.dot(o, d), c = math.dot(o, o) - r * r;
            if (a < 1e-12f) return c <= 0f;
            float disc = b * b - 4f * a * c;
            if (disc < 0f) return false;
            float s = MathF.Sqrt(disc), t1 = (-b - s) / (2f * a), t2 = (-b + s) / (2f * a);
            tIn = MathF.Max(tIn, t1);
            tOut = MathF.Min(tOut, t2);
            return true;
        }

        /// <summary>GJK: whether the two shapes (b grown by inflate) intersect.</summary>
        public static bool Overlap(ConvexShape a, ConvexShape b, float inflate)
        {
            var d = b.Origin - a.Origin;
            if (math.lengthsq(d) < 1e-12f) d = new float3(1, 0, 0);
            var s = new float3[4];
            int n = 0;
            s[n++] = a.Support(d, 0f) - b.Support(-d, inflate);
            d = -s[0];
            for (int i = 0; i < 64; i++)
            {
                if (math.lengthsq(d) < 1e-14f) return true;
                var p = a.Support(d, 0f) - b.Support(-d, inflate);
                if (math.dot(p, d) < 0f) return false;
                s[n++] = p;
                if (n == 2) Line(s, ref n, ref d);
                else if (n == 3) Triangle(s, ref n, ref d);
                else if (Tetrahedron(s, ref n, ref d)) return true;
            }
            return false;
        }

        // Simplex cases: the newest point is last; keep the part nearest the origin and the direction towards it.
        static void Line(float3[] s, ref int n, ref float3 d)
        {
            float3 a = s[1], ab = s[0] - a, ao = -a;
            if (math.dot(ab, ao) > 0f)
                d = math.cross(math.cross(ab, ao), ab);
            else
            {
                s[0] = a;
                n = 1;
                d = ao;
            }
        }

        static void Triangle(float3[] s, ref int n, ref float3 d)
        {
            float3 a = s[2], b = s[1], c = s[0];
            float3 ab = b - a, ac = c - a, ao = -a, abc = math.cross(ab, ac);
            if (math.dot(math.cross(abc, ac), ao) > 0f)
            {
                if (math.dot(ac, ao) > 0f)
                {
                    s[0] = c; s[1] = a; n = 2;
                    d = math.cross(math.cross(ac, ao), ac);
                }
                else
                {
                    s[0] = b; s[1] = a; n = 2;
                    Line(s, ref n, ref d);
                }
            }
            else if (math.dot(math.cross(ab, abc), ao) > 0f)
            {
                s[0] = b; s[1] = a; n = 2;
                Line(s, ref n, ref d);
            }
            else
                d = math.dot(abc, ao) > 0f ? abc : -abc;
        }

        static bool Tetrahedron(float3[] s, ref int n, ref float3 d)
        {
            float3 a = s[3], b = s[2], c = s[1], e = s[0], ao = -a;
            if (Face(s, ref n, ref d, a, b, c, e, ao) || Face(s, ref n, ref d, a, c, e, b, ao) || Face(s, ref n, ref d, a, e, b, c, ao))
                return false;
            return true;
        }

        // When the origin is outside face (a, p, q) (away from the opposite point), continue with that triangle.
        static bool Face(float3[] s, ref int n, ref float3 d, float3 a, float3 p, float3 q, float3 opposite, float3 ao)
        {
            var normal = math.cross(p - a, q - a);
            if (math.dot(normal, opposite - a) > 0f) normal = -normal;
            if (math.dot(normal, ao) <= 0f) return false;
            s[0] = q; s[1] = p; s[2] = a; n = 3;
            Triangle(s, ref n, ref d);
            return true;
        }
    }
}
