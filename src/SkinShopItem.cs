/*
 * Shows one skin in the shop: its icon, and either its gem price with a buy button or a sold-out
 * label. Init stores the skin data and calls Refresh to lay out the item. While the skin is still
 * locked, each gem change event re-checks whether the price can be paid. A successful purchase
 * equips the skin, switches the item to sold out and shows the character model until the player
 * taps the screen.
 */
using System.Collections;
using Utilities.Common;
using ralderix;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace IdleDefense {
	public class SkinShopItem : MonoBehaviour {

		[SerializeField] Image mImgIcon;
		[SerializeField] Button mBtnBuy;
		[SerializeField] Text mTxtPrice;
		[SerializeField] Image mImgCurrencyIcon;
		[SerializeField] Text mTxtSoldOut;

		SkinData mSkinData;

		PriceButton mPButton;

		bool mShowingModel;

		/// <summary>
		/// Refresh also creates the price button when it is missing, so whichever of Start and Init
		/// runs first builds it, and the null check keeps the other from making a second one.
		/// </summary>
		void Start() {
			if (mPButton == null) {
				mPButton = new PriceButton(mBtnBuy, () => { BtnBuy_Pressed(); },
					() => {
						MenuUI.instance.storePanel.moveToStore(3);
					});
			}
		}

		void OnEnable() {
			RGame.addListener<GemChangeEvent>(OnGemChanged);
		}

		void OnDisable() {
			RGame.removeListener<GemChangeEvent>(OnGemChanged);

			// The show-off model is hidden here so it does not stay on screen when the item is
			// disabled before the tap that would close it.
			if (mShowingModel == true) {
				CanvasFX.HideShowOffCharacter();

				mShowingModel = false;
			}
		}

		public void Init(SkinData pSkinData) {
			mSkinData = pSkinData;

			Refresh();
		}

		void Refresh() {
			if (mPButton == null) {
				mPButton = new PriceButton(mBtnBuy, () => { BtnBuy_Pressed(); },
					() => {
						MenuUI.instance.storePanel.moveToStore(3);
					});
			}

			mImgIcon.sprite = mSkinData.GetSkinIcon();

			if (mSkinData.unlocked == false) {
				mTxtSoldOut.SetActive(false);

				mTxtPrice.SetActive(true);

				mImgCurrencyIcon.SetActive(true);

				mTxtPrice.text = mSkinData.baseData.unlockValue.ToString();

				mPButton.SetPayable(GameData.getInstance().getCurrencyGroup().canPayGem(new BigNumberAlpha(mSkinData.baseData.unlockValue)));
			} else {
				mTxtSoldOut.SetActive(true);

				mTxtPrice.SetActive(false);

				mImgCurrencyIcon.SetActive(false);

				mPButton.SetPayable(false);
				mPButton.ActiveButton(false);
			}
		}

		void BtnBuy_Pressed() {
			if (mSkinData.Buy() == true) {
				CharacterData tChar = GameData.getInstance().getAlliesGroup().getCharacterById(mSkinData.baseData.characterId);

				string tValue = string.Format("{0}_{1}", tChar.getName(), mSkinData.baseData.skinName);

				RFirebaseManager.LogEvent("buy_character_skin", "skin", tValue, true);

				mSkinData.Equip();

				mTxtPrice.SetActive(false);
				mImgCurrencyIcon.SetActive(false);
				mTxtSoldOut.SetActive(true);

				mPButton.SetPayable(false);
				mPButton.ActiveButton(false);

				CanvasFX.PlayShowOffCharacter(AssetsCollection.instance.GetHeroAnimaAsset(mSkinData.baseData.characterId), mSkinData.baseData.skinName, true);
				mShowingModel = true;

				StartCoroutine(IEWaitForShowOffCharacter());
			}
		}

		private IEnumerator IEWaitForShowOffCharacter() {
			// Taps during the first second after the purchase are ignored; after that, the first
			// touch that begins on any frame hides the model.
			yield return new WaitForSeconds(1f);

			while (checkTap() == false) {
				yield return null;
			}

			CanvasFX.HideShowOffCharacter();

			mShowingModel = false;
		}

		void OnGemChanged(GemChangeEvent e) {
			if (mSkinData.unlocked == true) return;
			mPButton.SetPayable(GameData.getInstance().getCurrencyGroup().canPayGem(new BigNumberAlpha(mSkinData.baseData.unlockValue)));
		}

		internal bool checkTap() {
			for (int i = 0; i < Input.touchCount; i++) {
				if (Input.GetTouch(i).phase == TouchPhase.Began) {
					return true;
				}
			}

			return false;
		}
	}
}
