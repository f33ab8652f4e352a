// Stand-in for UnityEngine.UI graphics (Graphic, MaskableGraphic, Image, Text): they hold what they would draw.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] Color m_Color = Color.white;
        Material mMaterial;

        public virtual Color color { get { return m_Color; } set { m_Color = value; } }
        /// <summary>
        /// With no material set this gives null, unlike Unity, which falls back to the default
        /// material.
        /// </summary>
        public virtual Material material { get { return mMaterial; } set { mMaterial = value; } }
        public RectTransform rectTransform { get { return transform as RectTransform; } }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }

        [SerializeField] Sprite m_Sprite;
        [SerializeField] Type m_Type = Type.Simple;
        [SerializeField] float m_FillAmount = 1f;
        [SerializeField] bool m_PreserveAspect;

        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
        public Type type { get { return m_Type; } set { m_Type = value; } }
        public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }
        public bool preserveAspect { get { return m_PreserveAspect; } set { m_PreserveAspect = value; } }

        /// <summary>Sizes the rect to the sprite's own size.</summary>
        public void SetNativeSize()
        {
            if (m_Sprite == null) return;
            // Unity divides this size by the sprite's pixels per unit and pins anchorMax to
            // anchorMin; the stub does neither.
            rectTransform.sizeDelta = m_Sprite.rect.size;
        }
    }

    public class Text : MaskableGraphic
    {
        [SerializeField] string m_Text = "";
        [SerializeField] TextAnchor m_Alignment = TextAnchor.UpperLeft;

        public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; } }
        public TextAnchor alignment { get { return m_Alignment; } set { m_Alignment = value; } }
    }
}
