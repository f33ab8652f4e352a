// Stand-in for UnityEngine.UI.ScrollRect: scroll directions, velocity and normalized positions that move the content rect.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour
    {
        [SerializeField] RectTransform m_Content;
        [SerializeField] bool m_Horizontal = true;
        [SerializeField] bool m_Vertical = true;
        [SerializeField] Scrollbar m_VerticalScrollbar;
        Vector2 mVelocity;

        public RectTransform content { get { return m_Content; } set { m_Content = value; } }
        public bool horizontal { get { return m_Horizontal; } set { m_Horizontal = value; } }
        public bool vertical { get { return m_Vertical; } set { m_Vertical = value; } }
        public Scrollbar verticalScrollbar { get { return m_VerticalScrollbar; } set { m_VerticalScrollbar = value; } }
        /// <summary>
        /// Velocity is only stored and nothing moves the content by it, unlike Unity, which scrolls
        /// by it and lets it decay each frame.
        /// </summary>
        public Vector2 velocity { get { return mVelocity; } set { mVelocity = value; } }

        public void StopMovement() { mVelocity = Vector2.zero; }

        // The content is taken as pinned at the view's top-left corner (the usual list set-up): 1 = top, 0 = bottom;
        // 0 = left, 1 = right.
        public float verticalNormalizedPosition
        {
            get
            {
                float hidden = hiddenSize().y;
                // The result is clamped to 0–1; Unity's can leave that range while the content is
                // pulled past its edge.
                return hidden <= 0f ? 1f : 1f - Mathf.Clamp01(m_Content.anchoredPosition.y / hidden);
            }
            set
            {
                Vector2 pos = m_Content.anchoredPosition;
                pos.y = (1f - value) * Mathf.Max(0f, hiddenSize().y);
                m_Content.anchoredPosition = pos;
                if (m_VerticalScrollbar != null) m_VerticalScrollbar.value = value;
            }
        }

        public float horizontalNormalizedPosition
        {
            get
            {
                float hidden = hiddenSize().x;
                return hidden <= 0f ? 0f : Mathf.Clamp01(-m_Content.anchoredPosition.x / hidden);
            }
            set
            {
                Vector2 pos = m_Content.anchoredPosition;
                pos.x = -value * Mathf.Max(0f, hiddenSize().x);
                m_Content.anchoredPosition = pos;
            }
        }

        Vector2 hiddenSize()
        {
            return m_Content.rect.size - ((RectTransform)transform).rect.size;
        }
    }
}
