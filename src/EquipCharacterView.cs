/*
 * Runs a hero equip screen: a scrollable list of character cards, five equip slots that each have
 * a nav button, a detail view for the selected character, and pooled Spine avatar animations shown
 * inside occupied slots. create builds all of this and must run before OnEnable does any work, and
 * setGameManager must be called before the view is enabled. refresh loads slot contents from the
 * saved equipped-ally ids and picks a character, and showCharacterInfo then updates the detail
 * view, card scaling, nav buttons and avatar alpha. A character is equipped by dragging its card
 * or by pressing a nav button; both paths end in the slot's OnDrop, and the slot-change callback
 * swaps the avatar animation. When the popup closes, refreshEquip writes the slot contents back to
 * the equipped-ally array and saves it.
 */
using UnityEngine;
using UnityEngine.UI;
using Slot = ralderix.Slot<IdleDefense.CharacterCard>;
using System.Collections.Generic;
using System.Collections;
using System;
using ralderix;
using Spine.Unity;
using Utilities.Common;
using GameSetting;

namespace IdleDefense
{
    public class EquipCharacterView : MonoBehaviour
    {
        public const bool DRAG = false;

        public Transform equipSlotsRoot;
        public Transform characterListRoot;
        public CharacterCard currentCharacterView;
        public Button buttonSortByDmg;
        public Button buttonSortByHP;
        public Button buttonSortByLevel;
        public Text unlockedStatus;
        public SkillInfoBoard skillInfoBoard;
        public Transform equippBoard;
        public Transform itemHub;
        public Transform itemHubHeader;
        public Text lockedNote;
        public ScrollRect characterListScrollView;
        [Header("Prefabs")]
        public CharacterCard characterCard;
        public EquipSlot equipSlotPrefab;
        public PrefabCollection prefabCollection;
        public Button btnNav;
        public ItemInfoBoard itemInfoBoard;
        public Button btnSkin;

        /// <summary>
        /// One card per ally unit, added in getUnitByIndex order. refresh moves their holder
        /// objects in the hierarchy but never reorders this list.
        /// </summary>
        List<CharacterCard> mTotalCharactersViews;
        /// <summary>
        /// Five slots. Index i here matches position i of the equipped-ally array and nav button i,
        /// even though the slots sit under equipSlotsRoot in a different visual order.
        /// </summary>
        List<CharacterCardSlot> mEquipSlots;
        List<Button> mSlotNavButtons;
        GameManager mGameManager;
        /// <summary>
        /// Copies the data of an original list card onto a pooled clone, so the clone shows the
        /// same character inside a slot.
        /// </summary>
        Action<CharacterCard, CharacterCard> mCloneCharacterCardCreated;
        /// <summary>
        /// Pool of cards that live inside equip slots, kept apart from the list cards in
        /// mTotalCharactersViews.
        /// </summary>
        Pool<CharacterCard> mCardPool;
        /// <summary>
        /// One pool per allies avatar UI prefab. obtainCharacterAnimation indexes it by character
        /// id, so each id must be a valid index here.
        /// </summary>
        List<Pool<Transform>> mCharacterAnimationPools;
        CharacterData mCurrentCharacterData;
        Camera mRenderCamera;
        BigEquippBoard mBigEquippBoard;
        /// <summary>
        /// -1 means no scroll is pending. setTargetId sets it, OnEnable uses it, and iEScrollTo
        /// resets it.
        /// </summary>
        int mTargetId = -1;
        CharacterCard mJustEquippedCard;

        /// <summary>
        /// Set only at the end of create, so OnEnable does nothing until the view has been built.
        /// </summary>
        bool mInitialized = false;

        public EquipCharacterView setGameManager(GameManager pGameManager)
        {
            mGameManager = pGameManager;

            return this;
        }

        internal void showCharacter(CharacterData pData)
        {
            showCharacterInfo(pData);
        }

        void OnEnable()
        {
            // OnEnable can fire before create has run, while the lists and mGameManager are still
            // unset.
            if (!mInitialized)
            {
                return;
            }

            if (mTargetId != -1)
            {
                scrollTo(mTargetId);
            }

            // Depends on setGameManager having been called before the view is enabled.
            mGameManager.getGameScene().gameUI.showHeroNotification(false);
        }

        void OnDisable()
        {
            if (itemInfoBoard != null)
                itemInfoBoard.hideBoard();
        }

        void Start()
        {
            btnSkin.SetActive(true);
            btnSkin.onClick.AddListener(OnBtnSkin_Pressed);
        }
        void Update()
        {
            // On each press, any open info board is closed when the press lands outside it, and
            // nav buttons are dismissed when the press lands outside all of them.
            if (Input.GetMouseButtonDown(0))
            {
                Vector3 Touchpos = new Vector3(Input.mousePosition.x, Input.mousePosition.y);
                // ScreenToWorldPoint needs a depth. 10 units in front of the UI camera is used for
                // the point that is tested against the boards.
                Touchpos.z = 10f;
                Vector3 worldposition = CameraRenderer.instance.getUICamera().ScreenToWorldPoint(Touchpos);
                if (itemInfoBoard && itemInfoBoard.gameObject.activeSelf)
                {
                    if (!RectTransformUtility.RectangleContainsScreenPoint(itemInfoBoard.GetComponent<RectTransform>(), worldposition))
                    {
                        itemInfoBoard.hideBoard();
                    }
                }

                if (skillInfoBoard && skillInfoBoard.gameObject.activeSelf)
                {
                    var board = skillInfoBoard.GetComponent<RectTransform>();
                    if (!RectTransformUtility.RectangleContainsScreenPoint(board, worldposition))
                    {
                        skillInfoBoard.hideBoard();
                    }
                }

                // The outer loop only checks whether any nav button is showing. The first visible
                // button found runs the dismiss logic once and then returns.
                for (int i = 0; i < mSlotNavButtons.Count; i++)
                {
                    if (UIHelper.isVisible(mSlotNavButtons[i]))
                    {
                        for (int j = 0; j < mSlotNavButtons.Count; j++)
                        {
                            var navB = mSlotNavButtons[j];
                            if (RectTransformUtility.RectangleContainsScreenPoint(navB.GetComponent<RectTransform>(), worldposition))
                            {
                                // A press on any nav button leaves them all visible, so that
                                // button's onClick (handleNavButton) can act on it.
                                return;
                            }
                        }

                        for (int j = 0; j < mSlotNavButtons.Count; j++)
                        {
                            UIHelper.setVisible(mSlotNavButtons[j], false);
                        }
                        foreach (CharacterCardSlot slot in mEquipSlots)
                        {
                            if (slot.getCurrentItem() != null)
                            {
                                // Undoes the 0.5 alpha set by showCharacterInfo. The path
                                // GetChild(0).GetChild(0) relies on obtainCharacterAnimation
                                // placing the avatar as the first child of characterRoot.
                                slot.mySlot.characterRoot.GetChild(0).GetChild(0).GetComponent<SkeletonGraphic>().color = new Color(1, 1, 1, 1);

                            }
                        }
                        return;
                    }
                }
            }
        }

        public void create(BigPopUpScene pPopUpScene, Camera pRenderCamera)
        {
            // These fields must be set before any card is created, because createEquipCard passes
            // mBigEquippBoard and mRenderCamera to every drag handler.
            mBigEquippBoard = equippBoard.gameObject.AddComponent<BigEquippBoard>();
            mRenderCamera = pRenderCamera;
            // Closing the popup saves the current slot contents through refreshEquip.
            pPopUpScene.OnClosePopUp += refreshEquip;
            mCloneCharacterCardCreated = (pCloneGo, pOrignGO) =>
            {
                pCloneGo.setData(pOrignGO.getData(), this);
            };
            // A pooled card may come back inactive, or with its first child hidden by the
            // slot-change callback, so both are turned back on when it is obtained.
            Action<Pool<CharacterCard>, CharacterCard> onCharacterCardObtained = (pPool, pBullet) =>
             {
                 pBullet.gameObject.SetActive(true);
                 UIHelper.setVisible(pBullet.transform.GetChild(0), true);
             };
            // Created before the list cards below, because createEquipCard hands mCardPool to each
            // card's drag handler. Pool cards are parented to this view and built with move
            // enabled and the equip flag hidden.
            mCardPool = Pool<CharacterCard>.create(pPool =>
            {
                return createEquipCard("alt", transform, true).setHideEquipFlagAsDefault(true);
            });

            mCardPool.setOnObtainListener(onCharacterCardObtained);

            mCharacterAnimationPools = new List<Pool<Transform>>();
            // Builds one animation pool per avatar prefab, in prefab index order.
            int alliesAvatarUIPrefabCount = prefabCollection.getTotalAlliesAvatarUIPrefab();
            for (int i = 0; i < alliesAvatarUIPrefabCount; i++)
            {
                Pool<Transform> pool = PoolsManager.createTransformPoolHelper(prefabCollection.getAlliesAvatarUIPrefab(i), null);
                mCharacterAnimationPools.Add(pool);
            }

            // Runs on both equip and unequip. It refreshes the list card of the same character,
            // then clears every avatar under the slot's character root (the second child of the
            // slot's parent). A new avatar is added only when equipping, so the root never keeps a
            // stale avatar.
            Action<Slot, CharacterCard, bool> onSlotItemChange = (pSlot, pItem, equipped) =>
            {
                SoundManager.PlayUISFX(SoundsCollection.KEY.pop_up);
                var newCharData = pItem.getData();
                foreach (CharacterCard card in mTotalCharactersViews)
                {
                    if (card.getData() == newCharData)
                    {
                        card.refresh();
                        break;
                    }
                }
                // Hides the first child of the card that went into the slot. The drag handler
                // shows it again while the card is being dragged.
                UIHelper.setVisible(pItem.transform.GetChild(0), false);

                var charRoot = pSlot.transform.parent.GetChild(1);
                var count = charRoot.childCount;
                for (int i = 0; i < count; i++)
                {
                    var child = charRoot.GetChild(i);
                    freeCharacterAnimation(child);
                }
                if (equipped)
                {
                    obtainCharacterAnimation(newCharData, charRoot);
                    mJustEquippedCard = pItem;
                }
            };

            mSlotNavButtons = new List<Button>();
            mEquipSlots = new List<CharacterCardSlot>();
            // Maps the logical slot index to a child of equipSlotsRoot: slot 0 goes under child 2,
            // slot 1 under child 0, slot 2 under child 3, slot 3 under child 1 and slot 4 under
            // child 4. equipSlotsRoot therefore needs at least five children.
            int[] btnOrder = { 2, 0, 3, 1, 4 };
            for (int i = 0; i < 5; i++)
            {
                var root = equipSlotsRoot.GetChild(btnOrder[i]);

                var slot = UIHelper.instantiate<EquipSlot>(equipSlotPrefab, string.Format("{0}_{1}", equipSlotPrefab.name, i), root);
                var dragHandeler = slot.slot.gameObject.AddComponent<CharacterCardSlot>();
                dragHandeler.mySlot = slot;
                dragHandeler.equipCharacterView = this;
                slot.setLock(false);
                dragHandeler.setOnSlotItemChanged(onSlotItemChange);
                mEquipSlots.Add(dragHandeler);
                var btn = UIHelper.instantiate<Button>(btnNav, root);
                btn.GetComponent<RectTransform>().localPosition = new Vector3(0, 20f, 0);
                // The loop variable is copied for the lambda. Capturing i directly would share one
                // variable, and every button would then pass 5.
                var btnIndex = i;
                btn.onClick.AddListener(() =>
                {
                    handleNavButton(btnIndex);
                });
                mSlotNavButtons.Add(btn);
            }

            // Any change in a list card's equip state turns dragging off for that card.
            Action<DragableItem, bool> onEquipStateChange = (pItem, pEquipped) =>
            {
                pItem.setDragEnabled(false);
            };
            mTotalCharactersViews = new List<CharacterCard>();
            var alliesGroup = GameData.getInstance().getAlliesGroup();

            int totalHave = alliesGroup.getTotalUnit();

            for (int i = 0; i < totalHave; i++)
            {
                // Each list card sits in a transparent 200x200 holder. refresh reorders these
                // holders and iEScrollTo measures their positions.
                var slotCharView = UIHelper.createGameObject("slot_" + i, characterListRoot);
                slotCharView.AddComponent<Image>().color = new Color(0, 0, 0, 0);
                var layoutElCharView = slotCharView.AddComponent<LayoutElement>();
                layoutElCharView.preferredWidth = 200;
                layoutElCharView.preferredHeight = 200;
                UIHelper.resetTransform(slotCharView.transform);
                var cardCharView = createEquipCard(characterCard.name, slotCharView.transform, false);
                CharacterData charDataInSlot = alliesGroup.getUnitByIndex(i);
                cardCharView.setCardInfoVisible(true).setData(charDataInSlot, this);
                mTotalCharactersViews.Add(cardCharView);
                cardCharView.setOnEquipStateChange(onEquipStateChange);
            }

            // After this, the field points to the created instance instead of the prefab, so a
            // second create call would clone that instance.
            var itemInfoBoard = UIHelper.instantiate<ItemInfoBoard>(this.itemInfoBoard, pPopUpScene.transform, false);
            this.itemInfoBoard = itemInfoBoard;

            var currView = this.currentCharacterView;
            // Shares one item info board between the detail card and its three item slots.
            itemInfoBoard.characterCard = this.currentCharacterView;
            itemInfoBoard.init();
            currView.weaponSlot.itemInfoBoard = itemInfoBoard;
            currView.armorSlot.itemInfoBoard = itemInfoBoard;
            currView.accessorySlot.itemInfoBoard = itemInfoBoard;

            mInitialized = true;
        }
        /// <summary>
        /// Finds the pooled clone in a slot that shows pData, or returns null. Only slot cards are
        /// searched, not list cards.
        /// </summary>
        CharacterCard getCardOnEquipSlot(CharacterData pData)
        {
            foreach (var item in mEquipSlots)
            {
                if (item.getCurrentItem() != null && item.getCurrentItem().getData() == pData)
                {
                    return item.getCurrentItem();
                }
            }
            return null;
        }
        /// <summary>
        /// Finds the list card for pData, or returns null.
        /// </summary>
        CharacterCard getCardOnDisplaySlot(CharacterData pData)
        {
            foreach (var item in mTotalCharactersViews)
            {
                if (item.getData() == pData)
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// Does nothing unless an unlocked character is selected. It fakes a drop: the card to move
        /// becomes MyDragHandeler.itemBeingDragged, and then the chosen slot's OnDrop runs. For
        /// example, if the selected hero is already in slot 1 and nav button 3 is pressed, slot 1's
        /// card is dropped onto slot 3.
        /// </summary>
        void handleNavButton(int pBtnIndex)
        {
            if (mCurrentCharacterData != null && mCurrentCharacterData.isUnlocked())
            {
                var slot = mEquipSlots[pBtnIndex];
                var item = slot.getCurrentItem();
                if (item != null)
                {
                    CharacterData data = item.getData();
                    // Pressing the button of a slot that already holds the selected character
                    // drops nothing.
                    if (mCurrentCharacterData != data)
                    {
                        CharacterCard cardOnEquipSlot = getCardOnEquipSlot(mCurrentCharacterData);
                        bool noCloneCharacterOnEquipSlot = cardOnEquipSlot == null;
                        // Reuses the card already in a slot when the character is equipped.
                        // Otherwise a fresh pooled card is taken and filled from the list card.
                        MyDragHandeler<CharacterCard>.itemBeingDragged = noCloneCharacterOnEquipSlot ? mCardPool.obtain() : cardOnEquipSlot;
                        if (noCloneCharacterOnEquipSlot)
                        {
                            CharacterCard cardOnDisplaySlot = getCardOnDisplaySlot(mCurrentCharacterData);
                            if (cardOnDisplaySlot)
                            {
                                mCloneCharacterCardCreated(MyDragHandeler<CharacterCard>.itemBeingDragged, cardOnDisplaySlot);
                            }
                        }
                        slot.OnDrop();
                    }
                }
                else
                {
                    // The empty-slot branch uses the same choice between an existing slot card and
                    // a new pooled clone.
                    CharacterCard cardOnEquipSlot = getCardOnEquipSlot(mCurrentCharacterData);
                    bool noCloneCharacterOnEquipSlot = cardOnEquipSlot == null;
                    MyDragHandeler<CharacterCard>.itemBeingDragged = noCloneCharacterOnEquipSlot ? mCardPool.obtain() : cardOnEquipSlot;

                    if (noCloneCharacterOnEquipSlot)
                    {
                        CharacterCard cardOnDisplaySlot = getCardOnDisplaySlot(mCurrentCharacterData);
                        if (cardOnDisplaySlot)
                        {
                            mCloneCharacterCardCreated(MyDragHandeler<CharacterCard>.itemBeingDragged, cardOnDisplaySlot);
                        }
                    }
                    slot.OnDrop();
                }
                // After the drop, the dimming is cleared and all nav buttons are hidden, which
                // ends the choose-a-slot state.
                foreach (var equipSlot in mEquipSlots)
                {
                    if (equipSlot.getCurrentItem() != null)
                    {
                        equipSlot.mySlot.characterRoot.GetChild(0).GetChild(0).GetComponent<SkeletonGraphic>().color = new Color(1, 1, 1, 1);
                    }
                }

                foreach (var subBtn in mSlotNavButtons)
                {
                    UIHelper.setVisible(subBtn, false);
                }
            }
        }


        /// <summary>
        /// Loads slot contents from the saved ids. A slot whose id has no unit is emptied and its
        /// card freed. An occupied slot reuses its card or takes one from the pool. The first
        /// equipped character becomes the default selection.
        /// </summary>
        public void refresh()
        {
            CharacterData firstCardData = null;
            GameData gameData = GameData.getInstance();
            AlliesGroup alliesGroup = gameData.getAlliesGroup();
            IntArrayString intArrayEquip = gameData.getGamePlayGroup().getEquippedAllies();
            for (int i = 0; i < mEquipSlots.Count; i++)
            {
                CharacterCardSlot slot = mEquipSlots[i];
                CharacterData charData = alliesGroup.getUnitById(intArrayEquip.getValueAt(i));
                if (charData != null)
                {
                    CharacterCard charView = slot.getCurrentItem();
                    if (charView == null)
                    {
                        charView = mCardPool.obtain().setData(charData, this);
                        slot.equipItem(charView);
                    }
                    else
                    {
                        charView.setData(charData, this);
                    }
                    slot.refreshSkin();
                    if (firstCardData == null)
                    {
                        firstCardData = charData;
                    }
                }
                else
                {
                    CharacterCard charView = slot.getCurrentItem();
                    if (charView != null)
                    {
                        slot.unEquipItem();
                        MyDragHandeler<CharacterCard>.freeItem(charView);
                    }
                    continue;
                }
            }
            // Walking backward and moving each unlocked holder to index 0 keeps the unlocked cards
            // first, in their original order. Example: A(locked), B, C: C moves first, giving
            // C,A,B; then B moves, giving B,C,A.
            for (int i = mTotalCharactersViews.Count - 1; i >= 0; i--)
            {
                var cardView = mTotalCharactersViews[i];
                cardView.refresh();
                var data = cardView.getData();
                cardView.setDragEnabled(false);
                if (data.isUnlocked())
                {
                    cardView.transform.parent.transform.SetSiblingIndex(0);
                }
            }
            // The selection is kept between calls. With none yet, it falls back to the first
            // equipped character, then the first unlocked list card, then list card 0, so at least
            // one unit must exist.
            if (mCurrentCharacterData == null)
            {
                if (firstCardData == null)
                {
                    for (int i = 0; i < mTotalCharactersViews.Count; i++)
                    {
                        if (mTotalCharactersViews[i].getData().isUnlocked())
                        {
                            firstCardData = mTotalCharactersViews[i].getData();
                            break;
                        }
                    }
                }
                mCurrentCharacterData = firstCardData == null ? mTotalCharactersViews[0].getData() : firstCardData;
            }


            // Passes true so the nav buttons stay hidden right after a refresh.
            showCharacterInfo(mCurrentCharacterData, true);

            characterListScrollView.horizontalNormalizedPosition = 0;

        }


        void showCharacterInfo(CharacterData pData)
        {
            showCharacterInfo(pData, false);
        }

        /// <summary>
        /// Stores the selection, scales its list card to 1.2 and resets all other cards to 1. When
        /// buttons are allowed and the character is unlocked, a nav button shows on every slot
        /// except the one already holding this character, and the avatars in those other slots are
        /// dimmed to 0.5 alpha.
        /// </summary>
        void showCharacterInfo(CharacterData pData, bool pIgnoreButton)
        {
            mCurrentCharacterData = pData;
            currentCharacterView.setData(pData, this);
            foreach (var item in mTotalCharactersViews)
            {
                if (item.getData() == pData)
                {
                    item.transform.localScale = new Vector3(1.2f, 1.2f, 1.2f);
                }
                else
                {
                    item.transform.localScale = Vector3.one;
                }
            }

            bool showEquipButton = !pIgnoreButton && mCurrentCharacterData != null && mCurrentCharacterData.isUnlocked();
            for (int i = 0; i < mEquipSlots.Count; i++)
            {
                bool showAvatarAlpha = true;

                UIHelper.setVisible(mSlotNavButtons[i], showEquipButton);
                if (showEquipButton)
                {
                    // The occupied-slot and empty-slot buttons use different sprites, and
                    // SetNativeSize makes the button match the new sprite.
                    mSlotNavButtons[i].GetComponent<Image>().sprite = mEquipSlots[i].getCurrentItem() != null ? SpritesCollection.instance.GetCommonIcon("btnEquipt1") : SpritesCollection.instance.GetCommonIcon("btnEquipt2");
                    mSlotNavButtons[i].GetComponent<Image>().SetNativeSize();
                    if (mEquipSlots[i].getCurrentItem() != null && mEquipSlots[i].getCurrentItem().getData() == mCurrentCharacterData)
                    {
                        UIHelper.setVisible(mSlotNavButtons[i], false);
                        //Select already equipped avatar
                        showAvatarAlpha = false;
                    }
                }

                var equippedCardView = mEquipSlots[i].getCurrentItem();
                if (equippedCardView != null)
                {
                    mEquipSlots[i].mySlot.characterRoot.GetChild(0).GetChild(0).GetComponent<SkeletonGraphic>().color = new Color(1, 1, 1, showEquipButton && showAvatarAlpha ? 0.5f : 1f);

                }
            }

            // A locked character hides the item hub and shows a note, with text that depends on
            // whether the character is collectable.
            bool locked = !mCurrentCharacterData.isUnlocked();
            UIHelper.setVisible(itemHub, !locked);
            UIHelper.setVisible(lockedNote, locked);
            if (mCurrentCharacterData.isCollectable())
            {
                UIHelper.setText(lockedNote, "Collect some cards to use this hero.");
            }
            else
            {
                UIHelper.setText(lockedNote, "Will meet at the milestone");
            }
            btnSkin.SetActive(mCurrentCharacterData.isUnlocked());
            // Keeps the skin button pulsing while the highlight flag is set. Otherwise any tween
            // on it is cancelled.
            if (GameData.getInstance().playTrackingGroup.highlightSkinBtn)
                FXController.BubbleLoop(btnSkin.transform, 0.5f, 1f);
            else
                LeanTween.cancel(btnSkin.gameObject);
        }

        /// <summary>
        /// Every card, in the list or in a slot, gets a CanvasGroup and a drag handler, and selects
        /// its character when clicked. Dragging starts out disabled.
        /// </summary>
        CharacterCard createEquipCard(string pName, Transform pParent, bool pMove)
        {
            var cloneCharView = UIHelper.instantiate(characterCard, pParent);
            cloneCharView.setHideInfoIfLocked(true);
            cloneCharView.setShowInfoOnclick(showCharacterInfo);
            var cloneCharViewCanvGroup = cloneCharView.gameObject.AddComponent<CanvasGroup>();
            cloneCharView.setCanvasGroup(cloneCharViewCanvGroup);
            var cloneCharViewDragHandeler = cloneCharView.gameObject.AddComponent<CharacterCardDragHandeler>();
            cloneCharViewDragHandeler.equipCharacterView = this;
            cloneCharViewDragHandeler.bigEquippBoard = mBigEquippBoard;
            cloneCharViewDragHandeler.setUp(mRenderCamera, cloneCharView, pMove, characterListScrollView, this.transform, mCardPool, mCloneCharacterCardCreated);
            cloneCharView.setDragEnabled(false);

            return cloneCharView;
        }

        /// <summary>
        /// Writes each slot's character id to the matching array position, or -1 for an empty slot.
        /// It then runs safeCheckEquipInfo before saving and tells the game manager to refresh.
        /// </summary>
        void refreshEquip()
        {
            GamePlayGroup gamePlay = GameData.getInstance().getGamePlayGroup();
            IntArrayString equippArray = gamePlay.getEquippedAllies();
            for (int i = 0; i < mEquipSlots.Count; i++)
            {
                CharacterCardSlot slot = mEquipSlots[i];
                CharacterCard charView = slot.getCurrentItem();
                if (charView != null)
                {
                    CharacterData charData = charView.getData();
                    equippArray.setValueAt(i, charData.getId());
                }
                else
                {
                    equippArray.setValueAt(i, -1);
                }
            }
            gamePlay.safeCheckEquipInfo();
            equippArray.save();
            GameData.getInstance().getGamePlayGroup().printEquipInfo();
            mGameManager.refreshEquip(false);
        }

        /// <summary>
        /// True only for list cards, so pooled slot clones return false.
        /// </summary>
        public bool isInViewList(CharacterCard card)
        {
            if (mTotalCharactersViews.Contains(card))
                return true;
            return false;
        }

        /// <summary>
        /// Returns the first empty slot in logical index order, not visual order, or null when all
        /// five are full.
        /// </summary>
        public CharacterCardSlot getEmptySlot()
        {
            for (int i = 0; i < mEquipSlots.Count; i++)
            {
                if (mEquipSlots[i].getCurrentItem() == null)
                {
                    return mEquipSlots[i];
                }
            }

            return null;
        }

        public List<CharacterCardSlot> getEmptySlots()
        {
            var returnList = new List<CharacterCardSlot>();
            for (int i = 0; i < mEquipSlots.Count; i++)
            {
                if (mEquipSlots[i].getCurrentItem() == null)
                {
                    returnList.Add(mEquipSlots[i]);
                }
            }

            return returnList;
        }

        /// <summary>
        /// Takes an avatar from the pool picked by character id. It becomes characterRoot's first
        /// child, the path used for alpha changes. Setting the color to white clears any earlier
        /// dimming.
        /// </summary>
        public Transform obtainCharacterAnimation(CharacterData pData, Transform pParent)
        {
            Transform charAnimationGO = mCharacterAnimationPools[pData.getId()].obtain();
            charAnimationGO.transform.SetParent(pParent);
            charAnimationGO.transform.SetAsFirstSibling();
            UIHelper.resetTransform(charAnimationGO);
            SkeletonGraphic ske = charAnimationGO.GetComponentInChildren<SkeletonGraphic>();
            ske.color = Color.white;
            matchSkin(ske, pData);

            return charAnimationGO;
        }

        /// <summary>
        /// Skips the work when the skin is already the initial one. A skin name the skeleton does
        /// not contain leaves the current skin unchanged. Initialize(true) rebuilds the skeleton
        /// around the new initial skin.
        /// </summary>
        void matchSkin(SkeletonGraphic pSke, CharacterData pData)
        {
            if (pSke.initialSkinName == pData.getCurrentSkinName())
            {
                return;
            }

            if (pSke.Skeleton.ContainSkin(pData.getCurrentSkinName()))
            {
                pSke.initialSkinName = pData.getCurrentSkinName();
                pSke.Initialize(true);
                pSke.Skeleton.SetSkin(pData.getCurrentSkinName());
            }
        }

        /// <summary>
        /// The avatar's source pool is not stored, so each pool is tried in turn until one accepts
        /// it.
        /// </summary>
        public void freeCharacterAnimation(Transform pAnim)
        {
            foreach (var pool in mCharacterAnimationPools)
            {
                if (pool.free(pAnim))
                {
                    break;
                }
            }
        }

        public void lockScrollView(bool pValue)
        {
            characterListScrollView.horizontal = !pValue;
        }

        /// <summary>
        /// Returns the third list card in creation order and needs at least three units.
        /// </summary>
        public CharacterCard getNewCharacterCard()
        {
            return mTotalCharactersViews[2];
        }
        public CharacterCard getLastestEquippedCard()
        {
            return mJustEquippedCard;
        }

        public CharacterCard getCharacterRecievedNewItem()
        {
            for (int i = 0; i < mTotalCharactersViews.Count; i++)
            {
                if (mTotalCharactersViews[i].hasNewItem())
                    return mTotalCharactersViews[i];
            }
            return null;
        }
        internal CharacterCard GetCharacterHasItemCanRankUp()
        {
            for (int i = 0; i < mTotalCharactersViews.Count; i++)
            {
                if (mTotalCharactersViews[i].hasItemCanRankUp())
                    return mTotalCharactersViews[i];
            }
            return null;
        }

        internal CharacterCard getCharacterHasEnhanceableItem()
        {
            for (int i = 0; i < mTotalCharactersViews.Count; i++)
            {
                if (mTotalCharactersViews[i].hasItemCanLevelUp())
                    return mTotalCharactersViews[i];
            }
            return null;
        }

        public CharacterCard getCurrentCharacterView()
        {
            return currentCharacterView;
        }

        /// <summary>
        /// Checks slot index 1 (armor) first, then 0 (weapon), then 2 (accessory).
        /// </summary>
        public ItemSlot getSlotHasItem()
        {
            if (mCurrentCharacterData.getEquippedItemAtSlot(1) != null)
                return currentCharacterView.armorSlot;
            if (mCurrentCharacterData.getEquippedItemAtSlot(0) != null)
                return currentCharacterView.weaponSlot;
            if (mCurrentCharacterData.getEquippedItemAtSlot(2) != null)
                return currentCharacterView.accessorySlot;
            return null;
        }

        /// <summary>
        /// Uses the same armor, weapon, accessory priority as getSlotHasItem. Returns null when no
        /// item can rank up.
        /// </summary>
        internal ItemSlot getSlotHasItemCanRankUp()
        {
            var listCanRankUp = mCurrentCharacterData.checkItemsCanRankUp();
            for (int i = 0; i < listCanRankUp.Count; i++)
            {
                if (listCanRankUp.Contains(1))
                    return currentCharacterView.armorSlot;
                if (listCanRankUp.Contains(0))
                    return currentCharacterView.weaponSlot;
                if (listCanRankUp.Contains(2))
                    return currentCharacterView.accessorySlot;
            }
            return null;
        }

        internal ItemSlot getSlotHasItemCanLevelUp()
        {
            var listCanLevelUp = mCurrentCharacterData.checkItemsCanLevelUp();
            for (int i = 0; i < listCanLevelUp.Count; i++)
            {
                if (listCanLevelUp.Contains(1))
                    return currentCharacterView.armorSlot;
                if (listCanLevelUp.Contains(0))
                    return currentCharacterView.weaponSlot;
                if (listCanLevelUp.Contains(2))
                    return currentCharacterView.accessorySlot;
            }
            return null;
        }

        /// <summary>
        /// Runs from OnEnable when a target id is pending.
        /// </summary>
        void scrollTo(int pId)
        {
            StartCoroutine(iEScrollTo(pId));
        }

        IEnumerator iEScrollTo(int pId)
        {
            // Waits one frame before reading rect sizes after the view is enabled.
            yield return null;
            var data = GameData.getInstance().getAlliesGroup().getCharacterById(pId);

            for (int i = 0; i < mTotalCharactersViews.Count; i++)
            {
                var view = mTotalCharactersViews[i];
                if (view.getData() == data)
                {
                    RectTransform scrollRoot = characterListScrollView.GetComponent<RectTransform>();
                    RectTransform charRoot = characterListRoot.GetComponent<RectTransform>();

                    RectTransform slotChar = view.transform.parent.GetComponent<RectTransform>();

                    // x is the holder's left edge, clamped so content never scrolls past its end.
                    // Example: content 2000 wide, viewport 800, so maxX is 1200. A holder at 1500
                    // with width 200 and pivot 0.5 gives 1400, which is clamped to 1200, so the
                    // content moves to -1200.
                    float maxX = charRoot.rect.width - scrollRoot.rect.width;

                    float x = slotChar.anchoredPosition.x - slotChar.rect.size.x * slotChar.pivot.x;
                    if (x > maxX)
                        x = maxX;

                    charRoot.SetX(-x);
                    // Stops any inertia so the ScrollRect does not drift away from the position
                    // just set.
                    characterListScrollView.StopMovement();

                    break;
                }
            }
            // Cleared even when no list card matches the id.
            mTargetId = -1;
        }

        public void setTargetId(int pTargetId)
        {
            mTargetId = pTargetId;
        }

        public Button getNavButton(int pIndex)
        {
            return mSlotNavButtons[pIndex];
        }

        /// <summary>
        /// Each press adds one hide handler, and the handler removes itself when the panel hides,
        /// so handlers do not build up.
        /// </summary>
        void OnBtnSkin_Pressed()
        {
            MenuUI.instance.showSkinManagerPanel(mCurrentCharacterData);

            var skinManagePanel = MenuUI.instance.skinManagerPanel;
            skinManagePanel.onDidHideEvent += OnSkinManagerPanelHide;
        }

        /// <summary>
        /// Clears the skin-button highlight, then refreshes the skin of the slot that holds the
        /// selected character, so a newly chosen skin shows on its avatar.
        /// </summary>
        void OnSkinManagerPanelHide()
        {
            var skinManagePanel = MenuUI.instance.skinManagerPanel;
            skinManagePanel.onDidHideEvent -= OnSkinManagerPanelHide;

            GameData.getInstance().playTrackingGroup.highlightSkinBtn = false;

            for (int i = 0; i < mEquipSlots.Count; i++)
            {
                var navBtn = mEquipSlots[i];

                if (navBtn == null || navBtn.getCurrentItem() == null || navBtn.getCurrentItem().getData() == null)
                    continue;

                var currCard = navBtn.getCurrentItem();
                var currCardId = currCard.getData() == null ?  -1 : currCard.getData().getId();
                var currCharId = mCurrentCharacterData.getId();
                if (currCardId == currCharId)
                {
                    navBtn.refreshSkin();
                }
            }
        }
    }

    /// <summary>
    /// Adds equip-specific steps to scroll-aware card dragging: the dragged card's first child is
    /// shown during the drag, and a drop onto the big equip board fills the first empty slot.
    /// </summary>
    public class CharacterCardDragHandeler : DragHandelerInScroll<CharacterCard>
    {
        public BigEquippBoard bigEquippBoard;
        public EquipCharacterView equipCharacterView;

        public override void OnBeginDrag()
        {
            base.OnBeginDrag();
            if (MyDragHandeler<CharacterCard>.itemBeingDragged)
            {
                UIHelper.setVisible(MyDragHandeler<CharacterCard>.itemBeingDragged.transform.GetChild(0), true);
            }
        }

        public override void OnEndDrag()
        {
            if (MyDragHandeler<CharacterCard>.itemBeingDragged)
            {
                UIHelper.setVisible(MyDragHandeler<CharacterCard>.itemBeingDragged.transform.GetChild(0), false);
            }

            // Applies only when mAltItem is set and the dragged card is not yet in a slot. If the
            // pointer is over the big board and a slot is free, the card is dropped there before
            // the base drag end runs. Otherwise only the base drag end runs.
            if (MyDragHandeler<CharacterCard>.itemBeingDragged && mAltItem != null && !MyDragHandeler<CharacterCard>.itemBeingDragged.isEquippToASlot())
            {
                bool pointerOnBigBoard = bigEquippBoard.isEntered;
                if (pointerOnBigBoard)
                {
                    var emptySlot = equipCharacterView.getEmptySlot();
                    if (emptySlot != null)
                    {
                        emptySlot.OnDrop();
                        base.OnEndDrag();
                        return;
                    }
                }
            }
            base.OnEndDrag();
        }
    }
}
