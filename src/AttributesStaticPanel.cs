/*
 * Lists every artifact bonus with its current value whenever the panel is enabled. Each bonus gets
 * a pooled StatisticLine cloned from the first entry in mInfoLines. A filler line is then moved to
 * the end and shown or hidden depending on the count of line pairs.
 */
namespace IdleDefense
{
    using System.Collections.Generic;
    using Utilities.Common;
    using UnityEngine;
    using UnityEngine.UI;
    public class AttributesStaticPanel : BasePanel
    {
        [SerializeField] private Transform mGrid;
        [SerializeField] private List<StatisticLine> mInfoLines;
        [SerializeField] private GameObject mEmptyLine;
        [SerializeField] private Button mBtnClose2;
        [SerializeField] private Color mDarkColor;
        [SerializeField] private Color mLightColor;

        private void Start()
        {
            mBtnClose2.onClick.AddListener(hidePanel);
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            // Releases the pooled lines; the first entry stays the template for the Obtain calls
            // below.
            mInfoLines.Free();
            var buffData = GameData.getInstance().getArtifactGroup().getAlliesArtifactBonus();

            var currentMaxAttList = buffData.getAttIdList();
            var currentMaxAttValues = buffData.getAttValueList();
            float val;

            var artifactGroup = GameData.getInstance().getArtifactGroup();
            var artifactBonusList = artifactGroup.getBonusInfoList();

            int index = 0;

            for (int i = 0; i < artifactBonusList.Count; i++)
            {
                val = 0f;

                string attName = Lang.get(artifactBonusList[i].getTextId());

                int id = artifactBonusList[i].getId();
                switch (id)
                {
                    case Id.Val01_ExpForAll1:
                    case Id.Val01_ExpForAll2:
                    case Id.Val01_ExpForAll3:
                    case Id.Val01_ExpForAll4:
                        // The four numbered exp-for-all bonuses also pass the shared
                        // Val01_ExpForAll id in their lookup.
                        val = buffData.getAttribute(id, Id.Val01_ExpForAll);
                        break;
                    default:
                        val = buffData.getAttribute(id);
                        break;
                }

                // Two lines in a row share an index: i = 0,1 give 1, and i = 2,3 give 2.
                if (i % 2 == 0)
                {
                    ++index;
                }

                bool isReachedMaximum = artifactBonusList[i].isLimitReached();

                var item = mInfoLines.Obtain(mInfoLines[0].gameObject, mGrid);
                // The "#" format rounds to a whole number and gives an empty string when the value
                // is 0.
                item.setShow(string.Format(attName, LogicGeneral.formatUnit(val.ToString("#"), 3)), artifactBonusList[i].getSymbol(), index, isReachedMaximum);
                item.SetActive(true);
            }

            mEmptyLine.transform.SetAsLastSibling();
            // The filler is shown only when the pair count is even. Example: 3 or 4 bonuses give
            // an index of 2, so it shows and takes the light color; 1 bonus gives 1, so it is
            // hidden.
            mEmptyLine.SetActive(index % 2 == 0);

            if (index % 2 != 0)
            {
                mEmptyLine.GetComponent<Image>().color = mDarkColor;
            }
            else
            {
                mEmptyLine.GetComponent<Image>().color = mLightColor;
            }

        }
    }

}
