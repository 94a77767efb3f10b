// Stand-in for UnityEngine (2D physics): bodies hold their settings and forces (nothing is simulated); colliders answer point queries.
using System;

namespace UnityEngine
{
    [Flags]
    public enum RigidbodyConstraints2D { None = 0, FreezePositionX = 1, FreezePositionY = 2, FreezePosition = 3, FreezeRotation = 4, FreezeAll = 7 }

    public class Rigidbody2D : Component
    {
        public float mass { get; set; } = 1f;
        public RigidbodyConstraints2D constraints { get; set; }
        public Vector2 position { get { return transform.position; } set { transform.position = value; } }
        // Nothing is simulated: the force moves nothing.
        public void AddForceAtPosition(Vector2 force, Vector2 position) { }
    }

    public class Collider2D : Behaviour
    {
        public Vector2 offset { get; set; }
        protected Vector3 Scale()
        {
            Vector3 s = Vector3.one;
            for (Transform t = transform; t != null; t = t.parent) s = Vector3.Scale(s, t.localScale);
            return new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z));
        }
        protected Vector3 Center() { Vector3 s = Scale(); return transform.position + new Vector3(offset.x * s.x, offset.y * s.y); }
        protected virtual Vector2 Extents() { return Vector2.zero; }
        public Bounds bounds { get { Vector2 e = Extents(); return new Bounds(Center(), new Vector3(e.x * 2, e.y * 2, 0)); } }
        public virtual bool OverlapPoint(Vector2 point) { return bounds.Contains(point); }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;
        protected override Vector2 Extents() { Vector3 s = Scale(); return new Vector2(size.x * s.x / 2, size.y * s.y / 2); }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;
        float WorldRadius() { Vector3 s = Scale(); return radius * Math.Max(s.x, s.y); }
        protected override Vector2 Extents() { float r = WorldRadius(); return new Vector2(r, r); }
        public override bool OverlapPoint(Vector2 point) { float r = WorldRadius(); return ((Vector2)Center() - point).sqrMagnitude <= r * r; }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public Vector2 point;
        public Transform transform { get { return collider != null ? collider.transform : null; } }
        public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
    }

    public static class Physics2D
    {
        public static Vector2 gravity { get; set; } = new Vector2(0f, -9.81f);

        // A point query at origin: the enabled collider on a live, active object of the mask's layers whose centre is nearest.
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            RaycastHit2D best = new RaycastHit2D();
            float bestDist = float.MaxValue;
            foreach (Collider2D c in Object.FindObjectsOfType<Collider2D>())
            {
                if (c == null || !c.enabled || !c.gameObject.activeInHierarchy) continue;
                int layer = c.gameObject.layer;
                if (layer < 0 || layer > 31 || (layerMask & (1 << layer)) == 0 || !c.OverlapPoint(origin)) continue;
                float d = ((Vector2)c.bounds.center - origin).sqrMagnitude;
                if (d < bestDist) { bestDist = d; best = new RaycastHit2D { collider = c, point = origin }; }
            }
            return best;
        }
    }
}
