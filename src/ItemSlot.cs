/*
 * Shows one equipment slot of a character (weapon, armor or accessory). setData pulls the item for
 * that slot type, then refreshes its star row, icon, typed background and notification badge.
 * create wires the button once, so clicking a collected item opens the shared info board for this
 * slot. The badge is recomputed on click, and whenever the held item raises onUpgraded while the
 * slot is enabled.
 */
using UnityEngine;
using UnityEngine.UI;
using Utilities.Common;
using ralderix;
namespace IdleDefense {
	public class ItemSlot : MonoBehaviour {
		public enum TYPE { weapon = ID.WEAPON, armor = ID.ARMOR, accessory = ID.ACCESSORY }
		CharacterData mCharacterData;

		ItemCraftInfo mItemData;
		Coroutine mSwapItemsCoroutine;

		int mItemType;

		public Button button;

		public Image background;

		public Image iconView;

		public ItemInfoBoard itemInfoBoard;

		public GameObject notification;

		public StarViewer starViewerPrefab;

		[Header("* Settings")]
		public Sprite attackBg, armorBg, accessoryBg;
		bool mInitialized;

		public ItemCraftInfo getData() {
			return mItemData;
		}

		StarViewer mStarViewer;
		public void setData(CharacterData pCharacterData, int pItemType) {
			mCharacterData = pCharacterData;
			mItemData = mCharacterData.getItemInfoAtSlot(pItemType);
			mItemType = pItemType;

			updateStar();

			// The icon appears only for a collected item; a missing item counts as not collected.
			bool isCollected = (mItemData != null && mItemData.isCollected());
			iconView.SetActive(isCollected);
			// A swap animation may be mid-way, so scale is put back to one before it is stopped.
			if(mSwapItemsCoroutine != null) {
				transform.localScale = Vector3.one;
				StopCoroutine(mSwapItemsCoroutine);
			}
			notification.SetActive(false);
			if(isCollected) {
				// The info board is refreshed only when it is currently showing this slot.
				if(itemInfoBoard.getSlot() == this) {
					itemInfoBoard.updateInfo();
				}


				if(mItemData != null) {
					iconView.sprite = GameData.getInstance().getItemIcon(mCharacterData, mItemType);
					// The background follows slot index 0, 1 or 2; any other value keeps the
					// current sprite.
					if(pItemType == 0) {
						UIHelper.setSprite(background, attackBg);
					} else if (pItemType == 1){
						UIHelper.setSprite(background, armorBg);
					} else if (pItemType == 2){
						UIHelper.setSprite(background, accessoryBg);
					}
					
				}
				showNotification();
			}
		}

		public int getItemType() {
			return mItemType;
		}

		/// <summary>
		/// The subscription follows whichever item is held at enable time; setData does not move it
		/// to a new item.
		/// </summary>
		void OnEnable() {
			if(mItemData != null) {
				mItemData.onUpgraded += onUpgraded;
			}
		}

		void OnDisable() {
			if(mItemData != null) {
				mItemData.onUpgraded -= onUpgraded;
			}
		}


		public void create() {
			// This guard makes create idempotent, so the click listener is added only once.
			if(mInitialized) {
				return;
			}
			mInitialized = true;
			button.onClick.RemoveAllListeners();
			button.onClick.AddListener(()=>{
				if(mItemData == null || !mItemData.isCollected()) {
					return;
				} 
				itemInfoBoard.show(this);
				showNotification();
				updateStar();
			});
		}

		public void showNotification() {
			if(mCharacterData != null && mItemData != null) {

				// The badge shows when the item can rank up or the slot is flagged new. The new
				// flag is then removed, so it counts only once.
				bool trigger = mCharacterData.checkItemCanRankUp(mItemData);
				bool hasNew = mCharacterData.slotsHasNewItem.Contains(mItemType);
				notification.SetActive(trigger || hasNew);
				mCharacterData.slotsHasNewItem.Remove(mItemType);
			} else {
				notification.SetActive(false);
			}
		}

		public void updateStar() {
			// The star count is zero when there is no item or the item's level is 0.
			StarViewer.showStar(ref mStarViewer, mItemData != null && mItemData.getLevel() > 0 ? mItemData.getStar() : 0, starViewerPrefab, transform, 0.8f);
		}


		void onUpgraded() {
			showNotification();
		}
	}
}
