/*
 * Shows one currency amount next to its icon. A create method sets the icon, text color and type
 * code, then refreshes. OnEnable subscribes to the change event for that type, and OnDisable and
 * OnDestroy unsubscribe the same handler, so every change calls refresh. refresh either redraws at
 * once or, when a delay is set, merges a burst of changes into one updateInfo call after the
 * delay.
 */
using UnityEngine;
using UnityEngine.UI;
using ralderix;

namespace IdleDefense
{
	public class CurrencyHub:MonoBehaviour
	{
		public Image currencyIcon;
		public Text currencyText;

		/// <summary>
		/// -1 means no currency chosen yet, so OnEnable neither subscribes nor refreshes; 0 is
		/// gold, 1 gem, 2 rune and 4 crystal, as set by the create methods.
		/// </summary>
		private int mCurrencyType=-1;
		/// <summary>
		/// Seconds to wait before redrawing; zero or less redraws immediately.
		/// </summary>
		private float mDelayUpdate;

		void OnEnable(){
			if (mCurrencyType == -1) {
				return;
			}
			if (mCurrencyType == 0) {
				RGame.addListener<GoldChangeEvent> (onGoldChange);
			}
			if (mCurrencyType == 1) {
				RGame.addListener<GemChangeEvent> (onGemChange);
			}
			if (mCurrencyType == 2) {
				RGame.addListener<RuneChangeEvent> (onRuneChange);
			}
			if (mCurrencyType == 4) {
				RGame.addListener<CrystalChangeEvent> (onCrystalChange);
			}
			refresh ();
		}

		private void OnDisable(){
			// Mirrors the type checks in OnEnable so that the handler added there is the one
			// removed.
			if (mCurrencyType == 0) {
				RGame.removeListener<GoldChangeEvent> (onGoldChange);
			}
			if (mCurrencyType == 1) {
				RGame.removeListener<GemChangeEvent> (onGemChange);
			}
			if (mCurrencyType == 2) {
				RGame.removeListener<RuneChangeEvent> (onRuneChange);
			}
			if (mCurrencyType == 4) {
				RGame.removeListener<CrystalChangeEvent> (onCrystalChange);
			}
       }

		private void OnDestroy(){
			if (mCurrencyType == 0) {
				RGame.removeListener<GoldChangeEvent> (onGoldChange);
			}
			if (mCurrencyType == 1) {
				RGame.removeListener<GemChangeEvent> (onGemChange);
			}
			if (mCurrencyType == 2) {
				RGame.removeListener<RuneChangeEvent> (onRuneChange);
			}
			if (mCurrencyType == 4) {
				RGame.removeListener<CrystalChangeEvent> (onCrystalChange);
			}
		}

		public void createGold(){
			// Each create method fixes the type code, the icon key and the text color for one
			// currency.
			create (0, SpritesCollection.instance.GetCommonIcon ("iconGold"),Utils.hexToColor("FFB800FF"));
		}

		public void createGem(){
			create (1, SpritesCollection.instance.GetCommonIcon ("iconGem"),Utils.hexToColor("E880FFFF"));
		}

		public void createRune(){
            create(2, SpritesCollection.instance.GetCommonIcon("iconFood"), Utils.hexToColor("67E8FBFF"));
        }

		public void createCrystal(){
            create(4, SpritesCollection.instance.GetCommonIcon("iconEmeraldSmall"), Utils.hexToColor("33FF00FF"));
		}

		private void create(int pCurrencyType,Sprite pIcon,Color pTextColor){
			UIHelper.setSprite (currencyIcon, pIcon);
            currencyIcon.SetNativeSize();
            (currencyText).color = pTextColor;
			// Setting the type here does not subscribe; the listener is attached by the next
			// OnEnable.
			mCurrencyType = pCurrencyType;
			refresh ();
		}

		private void onGoldChange(GoldChangeEvent pEvent){
			refresh ();
		}

		private void onGemChange(GemChangeEvent pEvent){
			refresh ();
		}

		private void onRuneChange(RuneChangeEvent pEvent){
			refresh ();
		}

		private void onCrystalChange(CrystalChangeEvent pEvent){
			refresh ();
		}

		public void refresh(){
            if (mDelayUpdate > 0)
            {
                // With a delay of 0.5, three changes 0.1 apart each cancel the pending call, so
                // updateInfo runs once, 0.5 after the last change.
                CancelInvoke("updateInfo");
                Invoke("updateInfo", mDelayUpdate);
            }
            else
            {
                updateInfo();
            }
		}

        private void updateInfo()
        {
            // Stays empty when the type matches no branch, so the text is set to an empty string.
            string s = string.Empty;
            CurrencyGroup group = GameData.getInstance().getCurrencyGroup();
            if (mCurrencyType == 0)
            {
                s = group.getGoldDistplay();
            }
            else if (mCurrencyType == 1)
            {
                s = group.getGemDisplay();
            }
            else if (mCurrencyType == 2)
            {
                s = LogicGeneral.formatUnit(group.getCurrentRune().ToString("#"), 3);
            }
            else if (mCurrencyType == 4)
            {
                s = group.getCrystalDisplay();
            }

            UIHelper.setText(currencyText, s);
		}

		public void setDelayUpdate(float pDelayUpdate){
			mDelayUpdate = pDelayUpdate;
		}
	}
}
