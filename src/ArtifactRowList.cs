/*
 * Builds one horizontal row of artifact cards and sizes it through its LayoutElement. Its height
 * can grow so the info board fits under the row.
 */
namespace IdleDefense
{
    using UnityEngine;
    using UnityEngine.UI;
    using ralderix;

    public class ArtifactRowList : MonoBehaviour
    {
        public LayoutElement layoutElement;
        public HorizontalLayoutGroup listHub;
        public ArtifactCard artifactCardPrefab;

        private ArtifactCard[] mCardsArray;
        private float mItemHeight;

        public ArtifactCard[] getCardsArray()
        {
            return mCardsArray;
        }

        public float getItemHeight()
        {
            return mItemHeight;
        }

        /// <summary>
        /// Needs nCards of at least 1, since the size is read from the first card. For example, 4
        /// cards 100 wide with spacing 10 give a preferred width of 4*100 + 10*3 = 430.
        /// </summary>
        public ArtifactRowList create(ArtifactView pArtifactView, int nCards)
        {
            mCardsArray = new ArtifactCard[nCards];

            //create cards...
            for (int i = 0; i < nCards; i++)
            {
                ArtifactCard artifactCard = UIHelper.instantiate(artifactCardPrefab, listHub.transform).create(this, pArtifactView);
                mCardsArray[i] = artifactCard;
                // Each card name gets its index as a suffix, such as the prefab name followed by
                // "_0".
                artifactCard.name = artifactCardPrefab.name + "_" + i;
            }

            Vector2 itemSize = mCardsArray[0].selfTransform.sizeDelta;
            float itemWidth = itemSize.x;

            mItemHeight = itemSize.y;

            float spacingHorizontal = listHub.spacing;

            layoutElement.preferredWidth = itemWidth*nCards + spacingHorizontal*(nCards - 1);
            fitHeight(0);
            return this;
        }

        /// <summary>
        /// Preferred height is the card height plus the extra space, so 0 restores the plain row.
        /// </summary>
        public void fitHeight(float pExtends)
        {
            layoutElement.preferredHeight = mItemHeight + pExtends;
        }
    }
}
