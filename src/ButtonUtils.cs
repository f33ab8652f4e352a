/*
 * Restyles UI buttons. SwitchButton swaps the background sprite and outline color for one of the
 * CommonConfig.ButtonType styles, and SwitchButtonColor toggles a greyed, disabled look.
 * PriceButton wraps a Button with a pay action and a can't-pay action. Its SetPayable chooses
 * which action a click runs and greys the button to match.
 */
namespace IdleDefense
{

    using UnityEngine;
    using UnityEngine.Events;
    using UnityEngine.UI;

    public static class ButtonExtensions
    {
        public static void SwitchButton(this Button pButton, CommonConfig.ButtonType pType)
        {
            // The target graphic must be an Image. The Outline is looked up on that Image or its
            // children and may be absent.
            Image buttonSprite = pButton.targetGraphic as Image;
            Outline buttonOutline = buttonSprite.GetComponentInChildren<Outline>();
            // Saved before the sprite change and written back after it, so switching style leaves
            // the image's type as it was.
            Image.Type type = buttonSprite.type;
            switch (pType)
            {
                case CommonConfig.ButtonType.GreenButtonB:
                    buttonSprite.sprite = SpritesCollection.instance.GetCommonIcon("btnGreenBig");
                    if (buttonOutline != null)
                        buttonOutline.effectColor = ralderix.Utils.hexToColor(CommonConfig.COLOR_OUT_LINE_GREEN);
                    break;
                case CommonConfig.ButtonType.GreenButtonM:
                    buttonSprite.sprite = SpritesCollection.instance.GetCommonIcon("btnGreenMedium2");
                    if (buttonOutline != null)
                        buttonOutline.effectColor = ralderix.Utils.hexToColor(CommonConfig.COLOR_OUT_LINE_GREEN);
                    break;
                case CommonConfig.ButtonType.PurpleButtonB:
                    buttonSprite.sprite = SpritesCollection.instance.GetCommonIcon("btnPurpleExtra");
                    if (buttonOutline != null)
                        buttonOutline.effectColor = ralderix.Utils.hexToColor(CommonConfig.COLOR_OUT_LINE_PURPLE);
                    break;
                case CommonConfig.ButtonType.PurpleButtonM:
                    buttonSprite.sprite = SpritesCollection.instance.GetCommonIcon("btnPurpleMedium2");
                    if (buttonOutline != null)
                        buttonOutline.effectColor = ralderix.Utils.hexToColor(CommonConfig.COLOR_OUT_LINE_PURPLE);
                    break;
            }

            buttonSprite.type = type;
        }

        public static void SwitchButtonColor(this Button pButton, bool pValue)
        {
            pButton.enabled = pValue;
            // A null material restores the default look. When pValue is false, greyCoatMat goes on
            // both the graphic and the first child Text, if there is one.
            pButton.targetGraphic.material = pValue ? null : AssetsCollection.instance.greyCoatMat;
            Text buttonText = pButton.GetComponentInChildren<Text>();
            if (buttonText != null)
                buttonText.material = pValue ? null : AssetsCollection.instance.greyCoatMat;
        }

        /// <summary>
        /// The medium green button, greyed out and disabled when pValue is false.
        /// </summary>
        public static void SwitchGreenButtonColor_M(this Button pButton, bool pValue)
        {
            pButton.SwitchButton(CommonConfig.ButtonType.GreenButtonM);
            pButton.SwitchButtonColor(pValue);
        }
    }

    public class PriceButton
    {
        public Button button;
        public UnityAction canPayAction;
        public UnityAction canNotPayAction;

        public PriceButton(Button pButton, UnityAction pCanPayAction, UnityAction pCanNotPayAction)
        {
            button = pButton;
            canPayAction = pCanPayAction;
            canNotPayAction = pCanNotPayAction;
        }

        public void SetActive(bool pValue)
        {
            button.gameObject.SetActive(pValue);
        }

        public void ActiveButton(bool pValue)
        {
            // Only toggles clicking; unlike SetActive, the button stays shown.
            button.enabled = pValue;
        }

        public void SetPayable(bool pValue)
        {
            // Both actions are removed first, so repeated calls leave exactly one of them
            // attached.
            button.onClick.RemoveListener(canPayAction);
            button.onClick.RemoveListener(canNotPayAction);
            if (pValue)
            {
                button.onClick.AddListener(canPayAction);
            }
            else
            {
                button.onClick.AddListener(canNotPayAction);
            }
            SwitchButtonColor(pValue);
            // This runs after SwitchButtonColor, which disables the button when it is not payable.
            // Re-enabling it keeps it clickable, so a click reaches canNotPayAction while the
            // button still looks grey.
            button.enabled = true;
        }

        public void SwitchButtonColor(bool pValue)
        {
            button.SwitchButtonColor(pValue);
        }

        public void SwithButton(CommonConfig.ButtonType pType)
        {
            button.SwitchButton(pType);
        }
    }
}
