/*
 * Draws a star rating as a row of child images under this transform. formatStar converts a star
 * count into five slot values, and the instance showStar reuses existing children or clones
 * firstStar for each non-zero slot, picking each sprite from the slot value and hiding the
 * leftover children. The static showStar creates the viewer from a prefab on first use and scales
 * it.
 */
namespace IdleDefense
{
    using UnityEngine;
    using UnityEngine.UI;
    using ralderix;

    public class StarViewer : MonoBehaviour
    {
        public Image firstStar;

        /// <summary>
        /// Counts visible children, whether or not showStar made them visible.
        /// </summary>
        public int getStarVisible()
        {
            int lRes = 0;
            for (int i = 0, n = transform.childCount; i < n; i++)
            {
                if (UIHelper.isVisible(transform.GetChild(i)))
                {
                    lRes++;
                }
            }
            return lRes;
        }

        public StarViewer showStar(int pStar)
        {
            var lDiplay = formatStar(pStar);
            int lChildCount = transform.childCount;
            int lCount = 0;
            for (int i = 0; i < lDiplay.Length; i++)
            {
                // Non-zero slots always form a prefix of the array, so slot i maps to child i and
                // lCount ends as the number of shown stars.
                if (lDiplay[i] > 0)
                {
                    Transform lChild = null;
                    if (i < lChildCount)
                    {
                        lChild = transform.GetChild(i);
                    }
                    else
                    {
                        lChild = UIHelper.instantiate(firstStar, transform).transform;
                    }
                    lChild.GetComponent<Image>().sprite = SpritesCollection.instance.GetStarSprite(lDiplay[i]);
                    UIHelper.setVisible(lChild, true);
                    lCount++;
                }
            }

            if (lChildCount > lCount)
            {
                for (int i = lCount; i < lChildCount; i++)
                {
                    UIHelper.setVisible(transform.GetChild(i), false);
                }
            }

            return this;
        }

        /// <summary>
        /// Without a prefab nothing happens and pInstance is returned as given, possibly null;
        /// otherwise it is created once at anchored position 0,0 and rescaled on every call.
        /// </summary>
        public static StarViewer showStar(ref StarViewer pInstance, int pStar, StarViewer pPrefab, Transform pParent = null, float pScale = 1)
        {
            if (pPrefab)
            {
                if (pInstance == null)
                {
                    pInstance = UIHelper.instantiate(pPrefab, pParent);
                    pInstance.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
                }
                pInstance.transform.localScale = Vector3.one * pScale;
                return pInstance.showStar(pStar);
            }
            return pInstance;
        }


        /// <summary>
        /// Deals stars round-robin over five slots, then zeroes every slot below the highest count.
        /// For 7 stars the slots become 2,2,1,1,1 and then 2,2,0,0,0, so two stars with sprite
        /// value 2 are shown; 3 gives 1,1,1,0,0, and 0 or less gives all zeros.
        /// </summary>
        public static byte[] formatStar(int pStar)
        {
            int lStar = pStar;
            byte[] lDisplay = new byte[5];
            int lIndex = 0;
            int lMax = 0;
            while (lStar > 0)
            {
                lStar--;
                lDisplay[lIndex]++;
                if (lMax < lDisplay[lIndex])
                {
                    lMax = lDisplay[lIndex];
                }
                lIndex++;
                if (lIndex >= lDisplay.Length)
                {
                    lIndex = 0;
                }
            }
            for (int i = 0; i < lDisplay.Length; i++)
            {
                if (lDisplay[i] < lMax)
                {
                    lDisplay[i] = 0;
                }
            }
            return lDisplay;
        }
    }
}
