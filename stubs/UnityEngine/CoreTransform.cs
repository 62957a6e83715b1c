// Stand-in for UnityEngine's Transform and RectTransform (the engine is not here).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal Transform parentT;
        internal List<Transform> children = new List<Transform>();
        Vector3 lp, ls = Vector3.one;
        Quaternion lr = Quaternion.identity;

        public Vector3 localPosition { get { return lp; } set { lp = value; } }

        public Quaternion localRotation { get { return lr; } set { lr = value; } }

        public Vector3 localScale { get { return ls; } set { ls = value; } }

        public Vector3 position
        {
            get { return parentT == null ? lp : parentT.Point(lp); }
            set { lp = parentT == null ? value : parentT.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return parentT == null ? lr : parentT.rotation * lr; }
            set { lr = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value; }
        }

        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value.x, value.y, value.z); } }

        public Vector3 lossyScale { get { return parentT == null ? ls : Mul(parentT.lossyScale, ls); } }

        public Transform parent { get { return parentT; } set { SetParent(value, true); } }

        public int childCount { get { return children.Count; } }

        /// <summary>
        /// An index out of range throws the list's ArgumentOutOfRangeException here; Unity throws
        /// its own exception.
        /// </summary>
        public Transform GetChild(int index) { return children[index]; }

        public Transform Find(string n)
        {
            var t = this;
            foreach (var part in n.Split('/'))
            {
                t = t.children.Find(c => c.go._name == part);
                if (t == null) return null;
            }
            return t;
        }

        public void SetParent(Transform p) { SetParent(p, true); }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            Vector3 pos = position, scale = lossyScale;
            var rot = rotation;
            bool was = go.live;
            if (was && p != null && !p.go.live) go.Deactivate();
            parentT?.children.Remove(this);
            parentT = p;
            p?.children.Add(this);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                ls = p == null ? scale : Div(scale, p.lossyScale);
            }
            if (p != null && p.go.asset && !go.asset) go.SetAsset(true);
            if (!was) go.Activate();
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            if (parentT != null) p = parentT.InverseTransformPoint(p);
            return Div(Quaternion.Inverse(lr) * (p - lp), ls);
        }

        public Vector3 InverseTransformDirection(Vector3 d) { return Quaternion.Inverse(rotation) * d; }

        public void Rotate(float xAngle, float yAngle, float zAngle) { lr = lr * Quaternion.Euler(xAngle, yAngle, zAngle); }

        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            var q = Quaternion.AngleAxis(angle, axis);
            position = point + q * (position - point);
            rotation = q * rotation;
        }

        Vector3 Point(Vector3 v)
        {
            v = lp + lr * Mul(ls, v);
            return parentT == null ? v : parentT.Point(v);
        }

        // RectTransform takes the place of the Transform it replaces
        internal void Take(Transform t)
        {
            CopyFrom(t);
            parentT = t.parentT;
            children = t.children;
            if (parentT != null) parentT.children[parentT.children.IndexOf(t)] = this;
            foreach (var c in children) c.parentT = this;
        }

        internal void CopyFrom(Transform t) { lp = t.lp; lr = t.lr; ls = t.ls; }

        static Vector3 Mul(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }

        static Vector3 Div(Vector3 a, Vector3 b) { return new Vector3(a.x / b.x, a.y / b.y, a.z / b.z); }
    }

    public class RectTransform : Transform
    {
        Vector2 size;

        /// <summary>
        /// Write-only in this stub and written straight into localPosition; Unity's
        /// anchoredPosition can also be read and is measured from the anchors.
        /// </summary>
        public Vector2 anchoredPosition { set { localPosition = new Vector3(value.x, value.y, localPosition.z); } }

        public Vector2 sizeDelta { set { size = value; } }

        /// <summary>
        /// Always centred on the object at the size sizeDelta set, e.g. sizeDelta (100, 50) gives
        /// Rect(-50, -25, 100, 50); in Unity the rect also depends on the anchors and the pivot.
        /// </summary>
        public Rect rect { get { return new Rect(-size.x / 2, -size.y / 2, size.x, size.y); } }
    }
}
