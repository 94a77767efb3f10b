// Stand-in for UnityEngine (engine core): Transform and RectTransform. Position is the parent's position plus the local one (no parent scale or rotation).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform parentT;
        internal List<Transform> kids = new List<Transform>();

        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = Vector3.one;
        public Quaternion localRotation { get; set; } = Quaternion.identity;

        public Vector3 position
        {
            get { return ReferenceEquals(parentT, null) ? localPosition : parentT.position + localPosition; }
            set { localPosition = ReferenceEquals(parentT, null) ? value : value - parentT.position; }
        }
        public Quaternion rotation
        {
            get { return ReferenceEquals(parentT, null) ? localRotation : parentT.rotation * localRotation; }
            set { localRotation = ReferenceEquals(parentT, null) ? value : Inverse(parentT.rotation) * value; }
        }
        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        static Quaternion Inverse(Quaternion q) { return new Quaternion(-q.x, -q.y, -q.z, q.w); }

        public void Rotate(float x, float y, float z) { localRotation = localRotation * Quaternion.Euler(x, y, z); }
        public void Rotate(Vector3 euler) { Rotate(euler.x, euler.y, euler.z); }
        // Moves along the object's own axes, as Unity's default Space.Self.
        public void Translate(float x, float y, float z) { position = position + Apply(rotation, new Vector3(x, y, z)); }
        public void Translate(Vector3 v) { Translate(v.x, v.y, v.z); }
        static Vector3 Apply(Quaternion q, Vector3 v)
        {
            Vector3 u = new Vector3(q.x, q.y, q.z);
            Vector3 t = Cross(u, v) * 2f;
            return v + t * q.w + Cross(u, t);
        }
        static Vector3 Cross(Vector3 a, Vector3 b) { return new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x); }

        public Transform parent { get { return parentT; } set { SetParent(value, true); } }
        public Transform root { get { Transform t = this; while (!ReferenceEquals(t.parentT, null)) t = t.parentT; return t; } }
        public int childCount { get { return kids.Count; } }
        public int GetSiblingIndex() { return ReferenceEquals(parentT, null) ? 0 : parentT.kids.IndexOf(this); }
        public bool IsChildOf(Transform p) { for (Transform t = this; !ReferenceEquals(t, null); t = t.parentT) if (ReferenceEquals(t, p)) return true; return false; }
        // The child at a path of names ("a/b"), or null.
        public Transform Find(string path)
        {
            Transform t = this;
            foreach (string part in path.Split('/'))
            {
                Transform next = null;
                foreach (Transform k in t.kids) if (!k.destroyed && k.gameObject.name == part) { next = k; break; }
                if (next == null) return null;
                t = next;
            }
            return t;
        }
        public IEnumerator GetEnumerator() { return kids.ToArray().GetEnumerator(); }

        public void SetParent(Transform p) { SetParent(p, true); }
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (!ReferenceEquals(p, null) && p.IsChildOf(this)) return;
            Vector3 pos = position; Quaternion rot = rotation;
            SetParentRaw(p);
            if (worldPositionStays) { position = pos; rotation = rot; }
            EngineCore.RefreshTree(gameObject);
        }
        // Links without keeping the world position and without messages; the subtree takes the new parent's scene.
        internal void SetParentRaw(Transform p)
        {
            if (!ReferenceEquals(parentT, null)) parentT.kids.Remove(this);
            parentT = p;
            if (ReferenceEquals(p, null)) return;
            p.kids.Add(this);
            if (gameObject.sceneName != p.gameObject.sceneName) EngineCore.SetScene(gameObject, p.gameObject.sceneName);
        }

        internal virtual void CopyFrom(Transform t) { localPosition = t.localPosition; localRotation = t.localRotation; localScale = t.localScale; }
    }

    // anchoredPosition is read as the local x/y here; anchors, pivot and size are kept.
    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition
        {
            get { return new Vector2(localPosition.x, localPosition.y); }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }
        public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);
        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);

        internal override void CopyFrom(Transform t)
        {
            base.CopyFrom(t);
            var r = t as RectTransform;
            if (ReferenceEquals(r, null)) return;
            sizeDelta = r.sizeDelta; anchorMin = r.anchorMin; anchorMax = r.anchorMax; pivot = r.pivot;
        }
    }
}
