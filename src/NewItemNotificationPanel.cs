/*
 * Shows newly received character items: each item gets a UI root in a grid and a
 * NewItemNotification popup that follows that root. When the item comes from an egg, a single
 * shared icon first flies from the egg's on-screen position to the root, and the popup appears
 * when the flight ends. Both show overloads reset a 4-second timer that calls hidePanel. OnDisable
 * calls Free on the root and popup lists.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using TMPro;
using Utilities.Common;
using System;

namespace IdleDefense {
    public class NewItemNotificationPanel : BasePanel {
        [Header("List Item")]
        [SerializeField]
        private Transform mGrid;

        [SerializeField]
        private RectTransform mUIRootPrefab;
        [SerializeField]
        private NewItemNotification mNonUINotificationPrefab;
        [SerializeField]
        private Image mFlyingIcon;
        [SerializeField]
        private Transform mStarsGrid;
        private List<NewItemNotification> mNonUIShows = new List<NewItemNotification>();
        private List<RectTransform> mUIRoots = new List<RectTransform>();

        public override void initialize() {
            base.initialize();
            mType = PanelType.None;
            // The prefab root and one instantiated popup go into their lists before Free is called
            // on both, so later Obtain calls can draw from these lists.
            mUIRoots.Add(mUIRootPrefab);
            mNonUIShows.Add(Instantiate(mNonUINotificationPrefab));
            mUIRoots.Free();
            mNonUIShows.Free();
        }

        /// <summary>
        /// The keys are character ids. Each value lists items as Vector2 pairs of (item id,
        /// quantity), so one root is made per character and one notification per item.
        /// </summary>
        public void show(Dictionary<int, List<Vector2>> pNewItems, Transform pFromEgg) {
            if (pFromEgg != null) {
                // The egg's world position is converted to the UI camera's space so the flying
                // icon starts on top of the egg.
                Vector3 pEggPosition = CameraRenderer.instance.getCorrespondingPositionInUICamera(pFromEgg);
                mFlyingIcon.gameObject.SetActive(true);
                mFlyingIcon.transform.position = pEggPosition;
            }

            foreach (KeyValuePair<int, List<Vector2>> item in pNewItems) {
                RectTransform rootObj = mUIRoots.Obtain(mGrid, 5);
                // The newest root is placed last in the grid.
                rootObj.SetAsLastSibling();
                rootObj.SetActive(true);

                CharacterData characterData = GameData.getInstance().getAlliesGroup().getCharacterById(item.Key);
                var items = item.Value;
                foreach (var pItemInfo in items) {
                    if (pFromEgg != null) {
                        showAnimationFx(characterData, pItemInfo, rootObj);
                    }
                    else {
                        NewItemNotification notification = mNonUIShows.Obtain(null, 5);
                        notification.show(characterData, pItemInfo, rootObj.transform, rootObj.GetComponent<Button>());
                    }
                }
            }

            // Cancelling first means the panel hides 4 seconds after the most recent show, not
            // after the first.
            CancelInvoke("hidePanel");
            Invoke("hidePanel", 4);
        }

        public void show(int pCharacterID, Vector2 pItemInfo, Transform pFromEgg) {
            if (pFromEgg != null) {
                Vector3 pEggPosition = CameraRenderer.instance.getCorrespondingPositionInUICamera(pFromEgg);
                mFlyingIcon.gameObject.SetActive(true);
                mFlyingIcon.transform.position = pEggPosition;
            }

            RectTransform rootObj = mUIRoots.Obtain(mGrid, 5);
            rootObj.SetAsLastSibling();
            rootObj.SetActive(true);

            CharacterData characterData = GameData.getInstance().getAlliesGroup().getCharacterById(pCharacterID);
            // If the character is not found, this overload leaves the root active with no popup on
            // it.
            if (characterData != null) {
                if (pFromEgg != null) {
                    showAnimationFx(characterData, pItemInfo, rootObj);
                }
                else {
                    NewItemNotification notification = mNonUIShows.Obtain(null, 5);
                    notification.show(characterData, pItemInfo, rootObj.transform, rootObj.GetComponent<Button>());
                }
            }
            CancelInvoke("hidePanel");
            Invoke("hidePanel", 4);
        }

        private void showAnimationFx(CharacterData characterData, Vector2 pItemInfo, RectTransform pUIRootObj) {
            int itemID = (int)pItemInfo.x;
            int quatity = (int)pItemInfo.y;

            mFlyingIcon.sprite = GameData.getInstance().getItemIcon(characterData, itemID);
            // Each call cancels any move already running on the shared icon before starting a new
            // 0.25-second move to this root.
            LeanTween.cancel(mFlyingIcon.gameObject);
            LeanTween.move(mFlyingIcon.gameObject, pUIRootObj.transform, 0.25f).setOnComplete(() => {
                // The icon is hidden on arrival, and the popup takes its place at the root.
                mFlyingIcon.gameObject.SetActive(false);
                NewItemNotification notification = mNonUIShows.Obtain(null, 5);
                notification.show(characterData, pItemInfo, pUIRootObj.transform, pUIRootObj.GetComponent<Button>());
            });
        }

        protected override void OnDisable() {
            // Any exception from freeing the lists is logged locally and reported, instead of
            // being thrown out of OnDisable.
            try {
                mNonUIShows.Free();
                mUIRoots.Free();
            }
            catch (System.Exception ex) {
                Debug.LogError(ex.ToString());
                FabricManager.LogError("My Custom Exception", "NewItemNotificationPanel:OnDisable", ex.StackTrace);
            }
        }
    }
}
