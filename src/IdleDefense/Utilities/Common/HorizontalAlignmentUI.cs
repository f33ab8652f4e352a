/*
 * Places the active children of this object in a horizontal row, either at once (Align) or with a
 * LeanTween move. Both paths share getSlotPosition, which gives each child a slot as wide as
 * mSpacing times the absolute value of its x scale and centres the whole row on x = 0. Children
 * keep their own y and z.
 */
using System;
using UnityEngine;

namespace IdleDefense.Utilities.Common
{
    /// <summary>
    /// Lines up the active children in a row centred on this object, mSpacing apart (centre to
    /// centre, scaled by each child's x scale).
    /// </summary>
    public class HorizontalAlignmentUI : global::Utilities.Components.MyAlignment
    {
        [SerializeField]
        private float mSpacing = 200f;
        [SerializeField]
        private float mTweenTime = 0.3f;

        public override void Align()
        {
            // Only activeSelf children count, in sibling order, so a hidden child leaves no gap in
            // the row.
            Transform[] children = getActiveChildren();
            for (int i = 0; i < children.Length; i++)
            {
                children[i].localPosition = getSlotPosition(children, i);
            }
        }

        /// <summary>
        /// Moves the children to their places over mTweenTime, then calls onFinish.
        /// </summary>
        public override void AlignByTweener(Action onFinish = null)
        {
            Transform[] children = getActiveChildren();
            // With no children there is no tween to carry the callback, so onFinish is called at
            // once to keep callers from waiting forever.
            if (children.Length == 0)
            {
                if (onFinish != null)
                {
                    onFinish();
                }
                return;
            }
            for (int i = 0; i < children.Length; i++)
            {
                LTDescr tween = LeanTween.moveLocal(children[i].gameObject, getSlotPosition(children, i), mTweenTime).setEase(LeanTweenType.easeOutCubic);
                // Every tween has the same duration and starts together, so hooking onFinish to
                // the last one fires it once, when the row is done.
                if (i == children.Length - 1 && onFinish != null)
                {
                    tween.setOnComplete(onFinish);
                }
            }
        }

        private Transform[] getActiveChildren()
        {
            var children = new System.Collections.Generic.List<Transform>();
            foreach (Transform child in transform)
            {
                if (child.gameObject.activeSelf)
                {
                    children.Add(child);
                }
            }
            return children.ToArray();
        }

        private Vector3 getSlotPosition(Transform[] pChildren, int pIndex)
        {
            float total = 0f;
            for (int i = 0; i < pChildren.Length; i++)
            {
                // Abs keeps a mirrored child (negative x scale) from shrinking the row.
                total += mSpacing * Mathf.Abs(pChildren[i].localScale.x);
            }
            float x = -total * 0.5f;
            for (int i = 0; i < pIndex; i++)
            {
                x += mSpacing * Mathf.Abs(pChildren[i].localScale.x);
            }
            // Example: three children at scale 1 and spacing 200 give total 600, so x starts at
            // -300; child 1 adds 200 for child 0, then 100 for its own half, landing at 0, while
            // children 0 and 2 land at -200 and 200.
            x += mSpacing * Mathf.Abs(pChildren[pIndex].localScale.x) * 0.5f;
            return new Vector3(x, pChildren[pIndex].localPosition.y, pChildren[pIndex].localPosition.z);
        }
    }
}
