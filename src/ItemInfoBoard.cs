/*
 * Popup for one equipment item of a character card, with a level-up tab and a rank-up tab. show or
 * a click on a slot icon chooses the ItemSlot kept in mSlot. setCurrentTab syncs the toggles and
 * calls updateInfo, which redraws the icons, prices, headers, attribute rows and button states
 * from the slot's ItemCraftInfo. levelUp and rankUp pay crystals, change the item, redraw and play
 * a highlight. init wires the action buttons, and updateInfo needs both characterCard and mSlot
 * set while the board is active.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using ralderix;

namespace IdleDefense
{
	public class ItemInfoBoard : MonoBehaviour
	{
		public const int TAB_LEVELUP = 0;
		public const int TAB_RANKUP = 1;

		public  StarViewer starView;
		public Transform itemSlot;
		public Text tItemName;
		public Text tRankUpRequirement;
		public Text tLevelUpPrice;
		public Text tRankUpPrice;
		public Transform tInfoHub;
		public Image iBloom;
		public Button bLevelUp;
		public Button bRankUp;
		public Toggle bLevelUpTab;
		public Toggle bRankUpTab;
		public PopUpHeader popUpHeader;
		public Text tCurrentHeader;
		public Text tNextHeader;

		[System.NonSerialized]
		public CharacterCard characterCard;
		private ItemSlot mSlot;
		/// <summary>
		/// -1 until the first setCurrentTab; 0 is level-up and 1 is rank-up.
		/// </summary>
		private int mCurrentTab=-1;
		/// <summary>
		/// The itemSlot child for the open item; the bloom image sits under it and the star effect
		/// plays at its position.
		/// </summary>
		private Transform mCurrentSelectSlot;

		[Header("*Setting*")]
		public Sprite spriteItemWeapon;
		public Sprite spriteItemArmor;
		public Sprite spriteItemAccessory;

		[SerializeField]
		private Button mBtnClose;

		/// <summary>
		/// Id of the running highlight tween, kept so it can be cancelled before a new one starts
		/// and on enable or disable.
		/// </summary>
		private int mLeandId;

		public ItemSlot getSlot(){
			return mSlot;
		}

		public void setCurrentTab(int pTab){
			mCurrentTab =  pTab;
			// Setting isOn raises onValueChanged only when the value changes, so while the
			// listeners are attached this can re-enter setCurrentTab with the same tab; the nested
			// call changes nothing more.
			bLevelUpTab.isOn = mCurrentTab == TAB_LEVELUP;
			bRankUpTab.isOn = mCurrentTab == TAB_RANKUP;
			updateInfo ();
		}

		protected void Start(){
			setCurrentTab (TAB_LEVELUP);
			int num = itemSlot.childCount;
			for (int i = 0; i < num; i++) {
				Button btn = itemSlot.GetChild (i).GetComponent<Button> ();
				// index copies i so that each listener keeps its own child number: 0 weapon, 1
				// armor, 2 accessory.
				int index = i;
				btn.onClick.AddListener (delegate() {
					if (characterCard!=null) {
						ItemSlot selectSlot=null;
						if (index == 0) {
							selectSlot = characterCard.weaponSlot;
						} else if (index == 1) {
							selectSlot = characterCard.armorSlot;
						} else if (index == 2) {
							selectSlot = characterCard.accessorySlot;
						}
						if (selectSlot != null) {
							ItemCraftInfo info = (ItemCraftInfo)selectSlot.getData ();
							if (info != null) {
								// Only collected items can be opened, and clicking the slot that
								// is already open does nothing.
								if (info.isCollected ()) {
									if (selectSlot != mSlot) {
										setData (selectSlot);
									}
								}
							}
						}
					}
				});
			}

			popUpHeader.buttonClose.onClick.AddListener (hideBoard);
            mBtnClose.onClick.AddListener(hideBoard);
		}

		private void onRankUpTabChanged(bool selected) {		
			if (selected) {
				setCurrentTab (TAB_RANKUP);
			}
		}

		private void onLevelUpTabChanged(bool selected) {		
			if (selected) {		
				setCurrentTab(TAB_LEVELUP);
			}
		}

		protected void OnEnable(){
			// Each enable makes the bloom fully transparent and stops any leftover highlight
			// before the tab listeners are attached.
			Color c = Color.white;
			c.a = 0F;
			iBloom.color = c;
			LeanTween.cancel (mLeandId);
			bLevelUpTab.onValueChanged.AddListener (onLevelUpTabChanged);
			bRankUpTab.onValueChanged.AddListener (onRankUpTabChanged);
		}

		private void OnDisable(){
			LeanTween.cancel (mLeandId);
			bLevelUpTab.onValueChanged.RemoveListener (onLevelUpTabChanged);
			bRankUpTab.onValueChanged.RemoveListener (onRankUpTabChanged);
		}

		public void show(ItemSlot pSlot){
			UIHelper.setVisible (this, true);
			mSlot = pSlot;
			setCurrentTab (TAB_LEVELUP);
		}

		public void takeControl(){
			// Detaches the tab handlers so that toggles changed from outside do not switch tabs;
			// releaseControl attaches them again and is meant to follow this call.
			bLevelUpTab.onValueChanged.RemoveListener (onLevelUpTabChanged);
			bRankUpTab.onValueChanged.RemoveListener (onRankUpTabChanged);
		}

		public void releaseControl(){
			bLevelUpTab.onValueChanged.AddListener (onLevelUpTabChanged);
			bRankUpTab.onValueChanged.AddListener (onRankUpTabChanged);
		}

		private void setData(ItemSlot pSlot){
			mSlot = pSlot;
			updateInfo ();
		}

		public void updateInfo(){
            // A hidden board skips the redraw; show makes the board visible before setting the
            // tab, so that call redraws.
            if (!gameObject.activeSelf)
            {
                return;
            }

			// On the level-up tab only the level-up button shows; child 0 of each toggle and child
			// 0 of its child 1 are swapped to mark the active tab.
			if (mCurrentTab == ItemInfoBoard.TAB_LEVELUP) {
				UIHelper.setVisible (bLevelUp, true);
				UIHelper.setVisible (tRankUpRequirement, false);
				UIHelper.setVisible (bRankUp, false);
				UIHelper.setVisible (bLevelUpTab.transform.GetChild (0), false);
				UIHelper.setVisible (bRankUpTab.transform.GetChild (0), true);
				UIHelper.setVisible (bLevelUpTab.transform.GetChild (1).GetChild (0), true);
				UIHelper.setVisible (bRankUpTab.transform.GetChild (1).GetChild (0), false);
			} else {
				UIHelper.setVisible (bLevelUp, false);
				UIHelper.setVisible (tRankUpRequirement, true);
				UIHelper.setVisible (bRankUp, true);
				UIHelper.setVisible (bLevelUpTab.transform.GetChild (0), true);
				UIHelper.setVisible (bRankUpTab.transform.GetChild (0), false);
				UIHelper.setVisible (bLevelUpTab.transform.GetChild (1).GetChild (0), false);
				UIHelper.setVisible (bRankUpTab.transform.GetChild (1).GetChild (0), true);
			}
				
			if (characterCard != null) {
				ItemCraftInfo info = (ItemCraftInfo)characterCard.weaponSlot.getData ();
                itemSlot.GetChild(0).GetComponent<Image>().sprite = info.isCollected() ? GameData.getInstance().getItemInfo(info.getOwer(), info.getItemType()).getIcon() : spriteItemWeapon;
            }
			// The item type serves as the child index in itemSlot, the same order the click
			// handlers in Start use.
			mCurrentSelectSlot = itemSlot.GetChild (mSlot.getItemType ());

			// Only the icon whose type matches mSlot is drawn as focused.
			updateSlotIcon (characterCard.weaponSlot,mSlot.getItemType () == ItemGroup.WEAPON);
			updateSlotIcon (characterCard.armorSlot,mSlot.getItemType () == ItemGroup.ARMOR);
			updateSlotIcon (characterCard.accessorySlot,mSlot.getItemType () == ItemGroup.ACCESSORY);
			// Reparenting and zeroing the local position puts the bloom on the selected icon.
			iBloom.transform.SetParent (mCurrentSelectSlot);
			iBloom.transform.localPosition = Vector3.zero;
			ItemCraftInfo mItemCraftInfo = (ItemCraftInfo)mSlot.getData ();
			starView.showStar (mItemCraftInfo.getStar ());
			UIHelper.setText (tLevelUpPrice, LogicGeneral.formatUnit (mItemCraftInfo.getCostToLevelUp ().ToString (), 3));
			UIHelper.setText (tRankUpPrice,  LogicGeneral.formatUnit (mItemCraftInfo.getCostToRankUp ().ToString (), 3));
			UIHelper.setText (tItemName, GameData.getInstance ().getItemInfo (mItemCraftInfo.getOwer (), mItemCraftInfo.getItemType ()).getName ());
			// Tab 0 shows the level and the next level, for example Lv. 4 and Lv. 5; the other tab
			// shows RANK with the star count and the count plus one.
			UIHelper.setText (tCurrentHeader, mCurrentTab == 0 ? "Lv. " + mItemCraftInfo.getLevel() : "RANK " + mItemCraftInfo.getStar());
			UIHelper.setText (tNextHeader, mCurrentTab == 0 ? "Lv. " + (mItemCraftInfo.getLevel() + 1) : "RANK " + (mItemCraftInfo.getStar() + 1));
			long needPieces = mItemCraftInfo.getPiecesToRankUp ();
			// Example: 10 pieces needed and 7 owned gives need 3 and "NEED 3 ITEM PIECES"; owning
			// 10 or more hides the line even on the rank-up tab.
			long need = mItemCraftInfo.getPiecesToRankUp () - mItemCraftInfo.getQuantity ();
			if (need > 0) {
				UIHelper.setText (tRankUpRequirement, Utils.formatString ("NEED {0} ITEM PIECES", need));
			} else {
				UIHelper.setVisible (tRankUpRequirement, false);
			}
			getSlot ().updateStar ();
			CurrencyGroup currencyGroup = GameData.getInstance ().getCurrencyGroup ();
			// Level-up needs only enough crystals, while rank-up also needs the pieces; levelUp
			// and rankUp check again when clicked.
			bLevelUp.interactable = currencyGroup.canPayCrystal (new BigNumberAlpha (mItemCraftInfo.getCostToLevelUp ()));
			bRankUp.interactable = mSlot.getData ().getQuantity () >= needPieces && currencyGroup.canPayCrystal (new BigNumberAlpha (mItemCraftInfo.getCostToRankUp ()));

			List<ItemAttDescription> list = mItemCraftInfo.getNextInfo(mCurrentTab == 0);
			// All rows are hidden first, then rows with an empty current value are skipped, so the
			// visible rows stay packed from the top.
			for (int i = 0; i < tInfoHub.childCount; i++) {
				UIHelper.setVisible (tInfoHub.GetChild (i), false);
			}   
			int nextVisibleChild = 0;
			for (int i = 0; i < list.Count; i++) {
				ItemAttDescription data = list [i];
				bool visible = data.current.Length > 0;
				if (visible) {
					Transform tf;
					if (nextVisibleChild < tInfoHub.childCount) {
						tf = tInfoHub.GetChild (nextVisibleChild);
					} else {
						// Rows beyond the existing children are cloned from child 0 under
						// tInfoHub, so child 0 must exist as the template.
						tf = UIHelper.instantiate (tInfoHub.GetChild (0), tInfoHub);
					}
					if(nextVisibleChild>0){
						// Each row after the first sits 60 units lower than child 0 per step, so
						// the third row is 120 below it.
						tf.localPosition = tInfoHub.GetChild (0).localPosition + new Vector3 (0, -nextVisibleChild * 60, 0);
					}
					Text name = tf.GetChild (0).GetComponent <Text>();
					Text current = tf.GetChild (1).GetComponent <Text>();
					Text next = tf.GetChild (2).GetComponent <Text>();
					UIHelper.setVisible (tf, true);
					UIHelper.setText (name, data.name);
					// For attribute ids 0, 1 and 4, the allies artifact bonus attribute 14 is
					// appended as a multiplier, but only when it is above 1.
					if (data.id == 0 || data.id == 4 || data.id == 1) {
						// add bonus data
						float artifactBonusData = GameData.getInstance ().getArtifactGroup ().getAlliesArtifactBonus ().getAttribute (14);
						if (artifactBonusData > 1) {
							UIHelper.setText (current, string.Format ("{0} <color=#FF0028FF>(x{1})</color>", data.current,artifactBonusData) );
						} else {
							UIHelper.setText (current, data.current);
						}
					} else {
						UIHelper.setText (current, data.current);
					}

					string sNext = data.next;
					// The next-value column is hidden when the item gives no next value.
					if (sNext.Length > 0) {
						UIHelper.setText (next, data.next);
						UIHelper.setVisible (tf.GetChild (2), true);
					} else {
						UIHelper.setVisible (tf.GetChild (2), false);
					}

					nextVisibleChild++;
				}
			}
		}

		public void hideBoard(){
			UIHelper.setVisible (this, false);
		}

		public void init(){
			bLevelUp.onClick.AddListener (levelUp);
			bRankUp.onClick.AddListener (rankUp);
			popUpHeader.addCrystalHub ();
			popUpHeader.buttonClose.onClick.AddListener (hideBoard);
		}

		private void levelUp(){
			ItemCraftInfo ci = (ItemCraftInfo)mSlot.getData ();
			long needCoin = ci.getCostToLevelUp ();
			CurrencyGroup currencyGroup = GameData.getInstance ().getCurrencyGroup ();
			// The item is levelled only when payCrystal returns true, and then the board redraws,
			// plays the highlight and logs the event.
			if (currencyGroup.payCrystal (new BigNumberAlpha  (needCoin))) {
				((ItemCraftInfo)mSlot.getData ()).levelUp ();
				updateInfo ();
				showFx ();
				RFirebaseManager.LogEvent ("level_up_item", true, true);
			}
		}

		private void rankUp(){
			ItemCraftInfo ci = (ItemCraftInfo)mSlot.getData ();
			// Rank-up needs level 1 or more and enough pieces; the piece check comes first, so
			// payCrystal is not called when pieces are short.
			if (((ItemCraftInfo)mSlot.getData ()).getLevel () >= 1) {
				long needCoin = ci.getCostToRankUp ();
				CurrencyGroup currencyGroup = GameData.getInstance ().getCurrencyGroup ();
				if (((ItemCraftInfo)mSlot.getData ()).getQuantity () >= ci.getPiecesToRankUp () && currencyGroup.payCrystal (new BigNumberAlpha (needCoin))) {
					((ItemCraftInfo)mSlot.getData ()).rankUp ();
					updateInfo ();
					showFx ();
					RFirebaseManager.LogEvent ("rank_up_item", true, true);
                
				}
			}
		}

		public int getCurrentTab(){
			return mCurrentTab;
		}

		private void showFx(){
			// Stops the previous bloom tween so two highlights never overlap, then keeps the new
			// tween id.
			LeanTween.cancel (mLeandId);
			CanvasFX.playStarFX (mCurrentSelectSlot.position);
			mLeandId = FXController.SingleHightLight (iBloom, 0.5f, null);

		}

		private void setTabVisible(Button pTab,bool pVisible){
			pTab.interactable = pVisible;
		}

		/// <summary>
		/// Enhance refers to the rank-up button and upgrade to the level-up button.
		/// </summary>
		public Button getEnhanceButton(){
			return bRankUp;
		}

		public Button getUpgradeButton(){
			return bLevelUp;
		}

		private void updateSlotIcon(ItemSlot pSlot,bool pFocus){
			// Collected items show their own icon and others a placeholder chosen by type, where 1
			// is armor, 2 is accessory and anything else is weapon.
			ItemCraftInfo info = (ItemCraftInfo)pSlot.getData ();
			int type = info.getItemType ();
			Sprite spriteDefault = spriteItemWeapon;
			if (type == 1) {
				spriteDefault = spriteItemArmor;
			} else if(type == 2){
				spriteDefault = spriteItemAccessory;
			}
            Image icon = itemSlot.GetChild(type).GetComponent<Image>();
            icon.sprite = info.isCollected() ? GameData.getInstance().getItemInfo(info.getOwer(), type).getIcon() : spriteDefault;
            // Unfocused icons are drawn at half alpha, and only the focused icon shows its pieces
            // count, for example 7/10.
            icon.color = pFocus ? Color.white : new Color(1.0f, 1.0f, 1.0f, 0.5f);
            Transform slot = itemSlot.GetChild(type).GetChild(0);
            UIHelper.setVisible(slot, pFocus);
            if (pFocus)
            {
                UIHelper.setText(slot.GetComponent<Text>(), Utils.formatString("{0}/{1}", info.getQuantity(), info.getPiecesToRankUp()));
            }
		}
	}
}
