// Stand-in for UnityEngine.Transform/RectTransform: hierarchy, sibling order and stored position/rotation/scale (plain TRS rules).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        [NonSerialized] internal Transform mParent;
        [NonSerialized] internal List<Transform> mChildren = new List<Transform>();
        internal Vector3 mLocalPosition;
        internal Quaternion mLocalRotation = Quaternion.identity;
        internal Vector3 mLocalScale = Vector3.one;

        internal Transform() { }

        public Vector3 localPosition { get { return mLocalPosition; } set { mLocalPosition = value; } }
        public Quaternion localRotation { get { return mLocalRotation; } set { mLocalRotation = value; } }
        public Vector3 localScale { get { return mLocalScale; } set { mLocalScale = value; } }

        public Vector3 position
        {
            get { return mParent == null ? mLocalPosition : mParent.TransformPoint(mLocalPosition); }
            set { mLocalPosition = mParent == null ? value : mParent.InverseTransformPoint(value); }
        }
        public Quaternion rotation
        {
            get { return mParent == null ? mLocalRotation : mParent.rotation * mLocalRotation; }
            set { mLocalRotation = mParent == null ? value : Quaternion.Inverse(mParent.rotation) * value; }
        }
        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        /// <summary>
        /// This multiplies scales component by component and ignores the parent's rotation, while
        /// Unity's lossyScale comes from the full world matrix, so the two differ under a rotated
        /// parent with non-uniform scale.
        /// </summary>
        public Vector3 lossyScale { get { return mParent == null ? mLocalScale : Vector3.Scale(mParent.lossyScale, mLocalScale); } }

        /// <summary>
        /// Position, rotation and lossyScale are applied one after another, so no skew can arise,
        /// while in Unity a rotated child of a non-uniformly scaled parent is skewed by its world
        /// matrix.
        /// </summary>
        public Vector3 TransformPoint(Vector3 pPoint) { return position + rotation * Vector3.Scale(lossyScale, pPoint); }
        public Vector3 InverseTransformPoint(Vector3 pPoint) { return divide(Quaternion.Inverse(rotation) * (pPoint - position), lossyScale); }
        static Vector3 divide(Vector3 pV, Vector3 pS)
        {
            return new Vector3(pS.x == 0 ? 0 : pV.x / pS.x, pS.y == 0 ? 0 : pV.y / pS.y, pS.z == 0 ? 0 : pV.z / pS.z);
        }

        // Rotates by Euler angles in local space.
        public void Rotate(Vector3 pEulers) { mLocalRotation = mLocalRotation * Quaternion.Euler(pEulers); }

        /// <summary>
        /// Setting parent on a RectTransform logs no warning in this stub, unlike Unity, which
        /// warns and suggests SetParent with worldPositionStays false.
        /// </summary>
        public Transform parent { get { return mParent; } set { SetParent(value, true); } }
        public Transform root { get { Transform t = this; while (t.mParent != null) t = t.mParent; return t; } }
        public int childCount { get { return mChildren.Count; } }
        public void SetParent(Transform pParent) { SetParent(pParent, true); }
        public void SetParent(Transform pParent, bool pWorldPositionStays)
        {
            if (ReferenceEquals(pParent, mParent)) return;
            for (Transform t = pParent; t != null; t = t.mParent)
            {
                if (t == this) { Debug.LogError("Cannot make a transform a child of itself"); return; }
            }
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            detach();
            SceneData scene = pParent != null ? pParent.gameObject.mScene : gameObject.mScene;
            if (pParent != null) { mParent = pParent; pParent.mChildren.Add(this); }
            else if (scene != null) scene.mRoots.Add(this);
            if (scene != gameObject.mScene) setScene(scene);
            if (pWorldPositionStays)
            {
                position = pos;
                rotation = rot;
                Vector3 parentScale = mParent == null ? Vector3.one : mParent.lossyScale;
                mLocalScale = divide(scale, parentScale);
            }
            Lifecycle.syncTree(gameObject);
        }
        internal void detach()
        {
            if (mParent != null) mParent.mChildren.Remove(this);
            else if (gameObject.mScene != null) gameObject.mScene.mRoots.Remove(this);
            mParent = null;
        }
        internal void setScene(SceneData pScene)
        {
            gameObject.mScene = pScene;
            foreach (Transform c in mChildren) c.setScene(pScene);
        }
        List<Transform> siblings { get { return mParent != null ? mParent.mChildren : gameObject.mScene != null ? gameObject.mScene.mRoots : new List<Transform> { this }; } }

        public Transform GetChild(int pIndex)
        {
            if (pIndex < 0 || pIndex >= mChildren.Count) throw new UnityException("Transform child out of bounds");
            return mChildren[pIndex];
        }
        public int GetSiblingIndex() { return siblings.IndexOf(this); }
        public void SetSiblingIndex(int pIndex)
        {
            List<Transform> list = siblings;
            list.Remove(this);
            list.Insert(Math.Max(0, Math.Min(pIndex, list.Count)), this);
        }
        public void SetAsFirstSibling() { SetSiblingIndex(0); }
        public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }
        public Transform Find(string pPath)
        {
            Transform t = this;
            foreach (string part in pPath.Split('/'))
            {
                if (part.Length == 0) continue;
                t = t.mChildren.Find(c => c.name == part);
                if (t == null) return null;
            }
            return t;
        }
        public IEnumerator GetEnumerator()
        {
            for (int i = 0; i < mChildren.Count; i++) yield return mChildren[i];
        }

        internal void becomeRect()
        {
            var rt = new RectTransform();
            rt.mGameObject = gameObject;
            rt.mParent = mParent;
            rt.mChildren = mChildren;
            rt.mLocalPosition = mLocalPosition;
            rt.mLocalRotation = mLocalRotation;
            rt.mLocalScale = mLocalScale;
            foreach (Transform c in mChildren) c.mParent = rt;
            List<Transform> list = siblings;
            int index = list.IndexOf(this);
            if (index >= 0) list[index] = rt;
            gameObject.mComponents[0] = rt;
            mDestroyed = true;
        }
    }

    public sealed class RectTransform : Transform
    {
        Vector2 mAnchorMin = new Vector2(0.5f, 0.5f);
        Vector2 mAnchorMax = new Vector2(0.5f, 0.5f);
        Vector2 mSizeDelta = new Vector2(100f, 100f);
        Vector2 mPivot = new Vector2(0.5f, 0.5f);

        public Vector2 anchorMin { get { return mAnchorMin; } set { Vector2 a = anchoredPosition; mAnchorMin = value; anchoredPosition = a; } }
        public Vector2 anchorMax { get { return mAnchorMax; } set { Vector2 a = anchoredPosition; mAnchorMax = value; anchoredPosition = a; } }
        public Vector2 pivot { get { return mPivot; } set { Vector2 a = anchoredPosition; mPivot = value; anchoredPosition = a; } }
        public Vector2 sizeDelta { get { return mSizeDelta; } set { Vector2 a = anchoredPosition; mSizeDelta = value; anchoredPosition = a; } }

        // The pivot's position relative to the anchor reference point inside the parent's rect.
        Vector2 anchorReference
        {
            get
            {
                var p = mParent as RectTransform;
                if (p == null) return Vector2.zero;
                Rect pr = p.rect;
                return new Vector2(pr.x + pr.width * Mathf.Lerp(mAnchorMin.x, mAnchorMax.x, mPivot.x),
                    pr.y + pr.height * Mathf.Lerp(mAnchorMin.y, mAnchorMax.y, mPivot.y));
            }
        }
        public Vector2 anchoredPosition
        {
            get { return (Vector2)mLocalPosition - anchorReference; }
            set { Vector2 p = value + anchorReference; mLocalPosition = new Vector3(p.x, p.y, mLocalPosition.z); }
        }
        public Vector3 anchoredPosition3D
        {
            get { Vector2 a = anchoredPosition; return new Vector3(a.x, a.y, mLocalPosition.z); }
            set { anchoredPosition = value; mLocalPosition.z = value.z; }
        }
        public Rect rect
        {
            get
            {
                Vector2 size = mSizeDelta;
                var p = mParent as RectTransform;
                if (p != null)
                {
                    Vector2 ps = p.rect.size;
                    size += new Vector2((mAnchorMax.x - mAnchorMin.x) * ps.x, (mAnchorMax.y - mAnchorMin.y) * ps.y);
                }
                return new Rect(-mPivot.x * size.x, -mPivot.y * size.y, size.x, size.y);
            }
        }
        public Vector2 offsetMin
        {
            get { return anchoredPosition - Vector2.Scale(mSizeDelta, mPivot); }
            set
            {
                Vector2 offset = value - offsetMin;
                Vector2 a = anchoredPosition;
                mSizeDelta -= offset;
                anchoredPosition = a + Vector2.Scale(offset, Vector2.one - mPivot);
            }
        }
        public Vector2 offsetMax
        {
            get { return anchoredPosition + Vector2.Scale(mSizeDelta, Vector2.one - mPivot); }
            set
            {
                Vector2 offset = value - offsetMax;
                Vector2 a = anchoredPosition;
                mSizeDelta += offset;
                anchoredPosition = a + Vector2.Scale(offset, mPivot);
            }
        }
    }
}
