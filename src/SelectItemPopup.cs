/*
 * Lets the player choose between a character's current item and a newly offered one, each shown in
 * a SelectItemView. initialize wires both buttons and calls create on each view to record its
 * position, and OnEnable calls show on both to restore them. Keeping the current item hides the
 * new view, converts it into gold with a gold effect at its position, slides the current view to
 * its parent's origin and closes the popup after 1.25 seconds.
 */
using UnityEngine;
using UnityEngine.UI;
using ralderix;
using Utilities.Common;

namespace IdleDefense
{
    public class SelectItemPopup : BasePanel
    {
        [Header("* Item info")]
        [SerializeField] Text mCharacterName;
        [SerializeField] Image mCharacterIcon;
        [SerializeField] SelectItemView mCurrentItemView;
        [SerializeField] SelectItemView mNewItemView;
        [SerializeField] Transform mGoldIconPoint;
        private CharacterData mCharacterData;
        private Coroutine mCollectCoroutine;
        private CustomFX mCustomFX;

        protected override void OnEnable()
        {
            base.OnEnable();
            mNewItemView.show();
            mCurrentItemView.show();
        }

        public override void initialize()
        {
            base.initialize();
            // Marks this panel as a popup for BasePanel's handling.
            this.mType = PanelType.Popup;
            mCurrentItemView.addBunttonListener(btnKeepCurrentItem_Pressed);
            mNewItemView.addBunttonListener(btnSelectNewItem_Pressed);
            mCurrentItemView.create();
            mNewItemView.create();
        }

        public void setData(CharacterData pCharacterData, ItemData pCurrentItem, ItemData pSelectItem)
        {
            mCharacterData = pCharacterData;
            mCharacterName.setText(mCharacterData.getName());
            mCharacterIcon.setSprite(mCharacterData.getUnlockedIcon());
            mCurrentItemView.setData(pCurrentItem);
            mNewItemView.setData(pSelectItem);
        }

        /// <summary>
        /// Clears the gold effect and drops the reference, so a later hide does not touch it again.
        /// </summary>
        public override void hidePanel()
        {
            onDidHide();
            if (mCustomFX != null)
            {
                mCustomFX.clear();
                mCustomFX.enabled = false;
            }

            mCustomFX = null;
        }

        private void btnKeepCurrentItem_Pressed()
        {
            mCurrentItemView.setActiveButton(false);
            mNewItemView.SetActive(false);
            exchangeItemValue(mNewItemView.transform.position);
            // The move starts after 0.25 seconds and lasts 0.25 seconds, ending well before the
            // 1.25-second hide.
            LeanTween.moveLocal(mCurrentItemView.gameObject, Vector3.zero, 0.25f).setDelay(0.25f);
            // Invoke looks the method up by its string name, so renaming hidePanel would silently
            // stop this call.
            this.Invoke("hidePanel", 1.25f);
        }

        private void btnSelectNewItem_Pressed()
        {
        }

        private void exchangeItemValue(Vector3 pPosition)
        {
            var gold = LogicGeneral.addGoldOfCurrentWave();
            // The effect reference is kept so that hidePanel can clear it.
            mCustomFX = CanvasFX.playGoldFX(pPosition, LogicGeneral.formatUnit(gold.ToString(), 3));
        }
    }
}
