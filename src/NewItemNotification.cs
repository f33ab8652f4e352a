/*
 * A world-space popup that plays a Spine animation showing a character icon, an item icon and an
 * optional quantity. It follows a UI root object every frame. NewItemNotificationPanel calls show,
 * which fills the sprites, rebinds the root's button to open that character's equip view, and
 * starts the animation. When the animation ends, the root object and the popup are both hidden.
 */
using UnityEngine;
using Spine;
using Spine.Unity;
using UnityEngine.UI;
using TMPro;
using Utilities.Common;

namespace IdleDefense {
    public class NewItemNotification : MonoBehaviour {
        [SerializeField]
        private SkeletonAnimation mSkeleton;
        [SerializeField]
        private SpriteRenderer mSpriteAttacher1;
        [SerializeField]
        private SpriteRenderer mSpriteAttacher2;
        [SerializeField]
        private TextMeshPro mTxtQuantity;
        [SerializeField]
        [SpineAnimation]
        private string mShowoffAnimation;
        private Transform mRelatedUIObj;

        /// <summary>
        /// pItemInfo packs the item id in x and the quantity in y; both are truncated to int.
        /// </summary>
        public void show(CharacterData pCharacterData, Vector2 pItemInfo, Transform pRelatedUIObj, Button pButton) {
            int itemID = (int)pItemInfo.x;
            int quatity = (int)pItemInfo.y;

            mRelatedUIObj = pRelatedUIObj;
            // The quantity is hidden at 1 or less, but the text is always set: quantity 3 shows
            // "x3".
            if (quatity <= 1) {
                mTxtQuantity.SetActive(false);
            }
            else {
                mTxtQuantity.SetActive(true);
            }
            mTxtQuantity.text = string.Format("x{0}", quatity);

            // Earlier listeners are removed so the button opens only this character.
            pButton.onClick.RemoveAllListeners();
            pButton.onClick.AddListener(() => {
                MenuUI.instance.showEquipCharacterScene();
                MenuUI.instance.equipCharacterScene.equipCharacterView.showCharacter(pCharacterData);
            });

            gameObject.SetActive(true);
            Sprite characterSprite = pCharacterData.getIcon();
            Sprite itemSprite = GameData.getInstance().getItemIcon(pCharacterData, itemID);
            mSpriteAttacher1.sprite = characterSprite;
            mSpriteAttacher2.sprite = itemSprite;
            // Plays the animation once from the start. Its completion callback hides the related
            // root and then this object.
            mSkeleton.PlayFromStart(mShowoffAnimation, false, (TrackEntry trackEntry) => {
                if (mRelatedUIObj != null) {
                    mRelatedUIObj.gameObject.SetActive(false);
                }
                this.gameObject.SetActive(false);
            });
            SoundManager.getInstance().onItemReceived();
        }

        private void OnDisable() {
            // Also hides the root when the popup is switched off some other way, so the root never
            // outlives its popup.
            if (mRelatedUIObj != null) {
                mRelatedUIObj.gameObject.SetActive(false);
            }
        }

        void Update() {
            transform.position = mRelatedUIObj.position;
            // Dividing by the camera size ratio keeps the popup at the same on-screen size when
            // the camera zooms.
            this.transform.localScale = Vector3.one / CameraRenderer.instance.getCameraSizeRatio();
            // The attached sprites stay upright in world space, whatever rotation the skeleton
            // gives their parents.
            mSpriteAttacher1.transform.rotation = Quaternion.identity;
            mSpriteAttacher2.transform.rotation = Quaternion.identity;
        }
    }
}
