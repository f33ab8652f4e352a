// Stand-in for UnityEngine.UI selectables (Selectable, Button, Toggle, Scrollbar, InputField): interactable state, click and value events.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        [SerializeField] bool m_Interactable = true;
        Graphic mTargetGraphic;

        /// <summary>
        /// Setting this only stores the flag; Unity also deselects the object when it turns off and
        /// runs the transition, such as tinting targetGraphic.
        /// </summary>
        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }

        // Unity's editor wires the graphic on the same object when the component is added; prefabs here get it on first use.
        public Graphic targetGraphic
        {
            get
            {
                if (mTargetGraphic == null) mTargetGraphic = GetComponent<Graphic>();
                return mTargetGraphic;
            }
            set { mTargetGraphic = value; }
        }

        /// <summary>False when switched off here or by a non-interactable CanvasGroup on this object or a parent.</summary>
        public virtual bool IsInteractable()
        {
            if (!m_Interactable) return false;
            // Unlike Unity, a CanvasGroup with ignoreParentGroups set does not stop this walk up
            // the parents.
            for (Transform t = transform; t != null; t = t.parent)
            {
                foreach (CanvasGroup group in t.GetComponents<CanvasGroup>())
                {
                    if (group.enabled && !group.interactable) return false;
                }
            }
            return true;
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            if (!IsActive() || !IsInteractable()) return;
            m_OnClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool> { }

        [SerializeField] bool m_IsOn;
        [SerializeField] ToggleEvent m_OnValueChanged = new ToggleEvent();

        public ToggleEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

        /// <summary>onValueChanged fires only on a change.</summary>
        public bool isOn
        {
            get { return m_IsOn; }
            set
            {
                if (m_IsOn == value) return;
                m_IsOn = value;
                m_OnValueChanged.Invoke(m_IsOn);
            }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            if (!IsActive() || !IsInteractable()) return;
            isOn = !isOn;
        }
    }

    public class Scrollbar : Selectable
    {
        [Serializable]
        public class ScrollEvent : UnityEvent<float> { }

        [SerializeField] float m_Value;
        [SerializeField] ScrollEvent m_OnValueChanged = new ScrollEvent();

        public ScrollEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

        public float value
        {
            get { return m_Value; }
            set
            {
                float v = Mathf.Clamp01(value);
                if (m_Value == v) return;
                m_Value = v;
                m_OnValueChanged.Invoke(v);
            }
        }
    }

    public class InputField : Selectable
    {
        public delegate char OnValidateInput(string text, int charIndex, char addedChar);

        [Serializable]
        public class SubmitEvent : UnityEvent<string> { }

        [Serializable]
        public class OnChangeEvent : UnityEvent<string> { }

        [SerializeField] string m_Text = "";
        [SerializeField] SubmitEvent m_OnEndEdit = new SubmitEvent();
        [SerializeField] OnChangeEvent m_OnValueChanged = new OnChangeEvent();

        public OnValidateInput onValidateInput { get; set; }
        public SubmitEvent onEndEdit { get { return m_OnEndEdit; } set { m_OnEndEdit = value; } }
        public OnChangeEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

        /// <summary>Setting the text passes each character through onValidateInput (a '\0' drops it), then reports a change.</summary>
        public string text
        {
            get { return m_Text; }
            set
            {
                // Unlike Unity, a single-line field keeps newlines and tabs here, and no character
                // limit cuts the text.
                string input = value ?? "";
                if (m_Text == input) return;
                string result = input;
                if (onValidateInput != null)
                {
                    result = "";
                    foreach (char c in input)
                    {
                        char accepted = onValidateInput(result, result.Length, c);
                        if (accepted != '\0') result += accepted;
                    }
                }
                m_Text = result;
                m_OnValueChanged.Invoke(m_Text);
            }
        }
    }
}
