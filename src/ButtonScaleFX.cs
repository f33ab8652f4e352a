/*
 * Gives a Button press feedback: on press it shrinks to 95% of the scale captured in Start and
 * plays the click sound, and on release it restores that scale. Both steps act only while the
 * Button is enabled and interactable.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using IdleDefense;

public class ButtonScaleFX : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{

    private Vector3 mDefaultScale;
    private Button mButton;

    void Start()
    {
        mDefaultScale = transform.localScale;
        mButton = this.GetComponent<Button>();
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (mButton.enabled && mButton.interactable)
        {
            transform.localScale = mDefaultScale * 0.95f;
            SoundManager.PlayUISFX(SoundsCollection.KEY.button_click);
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (mButton.enabled && mButton.interactable)
        {
            transform.localScale = mDefaultScale;
        }
    }
}
