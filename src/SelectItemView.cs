/*
 * One item card in the selection popup: icon, name, trimmed info text, star rating and a select
 * button. create must run once to record the card's world position; until then show does nothing.
 * show puts the card back at that position and reactivates it and its button, undoing what the
 * popup's keep action changed.
 */
using UnityEngine;
using UnityEngine.UI;
using ralderix;

namespace IdleDefense
{
    public class SelectItemView : MonoBehaviour
    {
        [SerializeField] private Image itemIcon;
        [SerializeField] private Text itemName;
        [SerializeField] private Text itemInfo;
        [SerializeField] private Button selectButton;
        public StarViewer starViewerPrefab;
        private ItemData mItemData;
        private Vector3 mDefautlPosition;
        private StarViewer mStarViewer;
        private bool mFirstActive = true;

        public void setData(ItemData pData)
        {
            mItemData = pData;
            // A null item leaves the previous display as it was, while getData returns null.
            if (mItemData != null)
            {
                itemIcon.setSprite(mItemData.getIcon());
                itemName.setText(mItemData.getName());
                itemInfo.setText(mItemData.getInfo().Trim());
                // mStarViewer is passed by ref so that showStar can assign the viewer it uses back
                // to this field.
                StarViewer.showStar(ref mStarViewer, mItemData.getStars(), starViewerPrefab, itemIcon.transform, 1f);
            }
        }

        public void create()
        {
            // This is a world-space position, so it is restored as world space in show.
            mDefautlPosition = transform.position;
            mFirstActive = false;
        }

        public ItemData getData()
        {
            return mItemData;
        }

        public void addBunttonListener(UnityEngine.Events.UnityAction pCallback)
        {
            selectButton.onClick.AddListener(pCallback);
        }

        public void setActiveButton(bool active)
        {
            selectButton.gameObject.SetActive(active);
        }

        public void show()
        {
            // Skipped until create has recorded a position; otherwise the card would jump to the
            // zero vector.
            if (mFirstActive)
            {
                return;
            }
            transform.position = mDefautlPosition;
            gameObject.SetActive(true);
            selectButton.gameObject.SetActive(true);
        }
    }

}
