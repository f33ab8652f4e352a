/*
 * A detail panel for the selected artifact card, which docks under that card's row and widens the
 * row by 200 while open. It shows the name, rarity, description and remake or upgrade cost, and
 * its button rerolls the artifact. create must run first; it wires the button and starts hidden.
 */
namespace IdleDefense
{
    using UnityEngine;
    using UnityEngine.UI;
    using Utilities.Common;

    public class ArtifactInfoBoard : MonoBehaviour
    {
        public Text artifactName;
        public Text artifactRarity;
        public Text artifactDescription;
        public Text artifactRemakeCost;

        public Text txtRoll;

        public Button buttonRemake;
        public RectTransform currsorTransform;
        public RectTransform selfTransform;

        private ArtifactCard mArtifactCard;
        private ArtifactRowList mArtifactRow;
        private float mCost;
        /// <summary>
        /// Passed to calcRerollArtifact on the next reroll and cleared right after that call,
        /// whether or not the payment succeeds.
        /// </summary>
        private bool mFirstTimeReroll;

        public ArtifactInfoBoard setFirstTimeReroll(bool pFirst)
        {
            mFirstTimeReroll = pFirst;
            return this;
        }

        public void create()
        {
            buttonRemake.onClick.AddListener(rerollArtifact);

            hideBoard();
        }

        /// <summary>
        /// Moves the panel to the row of the given card and fills it in. A card with no data closes
        /// the panel instead.
        /// </summary>
        public void showInfo(ArtifactCard pCard)
        {
            mArtifactCard = pCard;
            var data = mArtifactCard.getData();

            if (data != null)
            {
                // Collapses the row that held the panel before, so only one row is expanded at a
                // time.
                if (mArtifactRow)
                {
                    mArtifactRow.fitHeight(0);
                    mArtifactRow = null;
                }

                mArtifactRow = pCard.getRowParent();
                mArtifactRow.fitHeight(200);
                transform.SetParent(mArtifactRow.transform);
                gameObject.SetActive(true);

                selfTransform.anchoredPosition = new Vector3(0, -419, 0);
                // Slides the pointer horizontally to sit under the selected card, keeping its
                // vertical position.
                currsorTransform.anchoredPosition = new Vector2(pCard.transform.localPosition.x, currsorTransform.anchoredPosition.y);

                artifactName.text = data.getNameWithRarity(true).ToUpper();
                artifactName.color = SpritesCollection.instance.GetTxtArtifactColor(data.getRarity());
                artifactName.ObtainComponent<Outline>().effectColor = SpritesCollection.instance.GetTxtOutlineArtifactColor(data.getRarity());

                artifactRarity.text = data.getRarityName();
                artifactRarity.color = SpritesCollection.instance.GetTxtArtifactColor(data.getRarity());
                artifactRarity.ObtainComponent<Outline>().effectColor = SpritesCollection.instance.GetTxtOutlineArtifactColor(data.getRarity());

                artifactDescription.text = data.getInfo().Trim();


                mCost = data.getUpgradeCost();
                upateCostView();

                if (data.isMyth())
                {
                    txtRoll.text = "UPGRADE";
                }
                else
                {
                    txtRoll.text = "REMAKE";
                }
            }
            else
            {
                hideBoard();
            }
        }
        
        /// <summary>
        /// Computes the rolled result before paying. A myth applies the result at once, updates the
        /// group bonuses and shows it. Other artifacts hand the current and generated artifacts to
        /// the reroll panel.
        /// </summary>
        private void rerollArtifact()
        {
            if (mArtifactCard != null)
            {
                GameData gameData = GameData.getInstance();
                ArtifactGroup agroup = gameData.getArtifactGroup();

                var current = mArtifactCard.getData();
                var generated = LogicGeneral.calcRerollArtifact(current, agroup, mFirstTimeReroll); 
                mFirstTimeReroll = false;

                if (current.payReroll(gameData.getCurrencyGroup()))
                {
                    if (current.isMyth())
                    {
                        current.reRoll(generated);
                        current.getArtifactGroup().updateBonusInfo();
                        current.getArtifactGroup().onArtifactUnlockOrUpgrade();
                        mArtifactCard.refresh();

                        MenuUI.instance.showPurchaseArtifactPanel(generated, mArtifactCard.transform.position);
                    }
                    else
                    {
                        MenuUI.instance.showRerollArtifactPanel(current, generated, mArtifactCard);
                    }
                }
            }
        }

        /// <summary>
        /// Shrinks the owning row back to its plain item height before deactivating.
        /// </summary>
        public void hideBoard()
        {
            if (mArtifactRow)
            {
                mArtifactRow.fitHeight(0);
                mArtifactRow = null;
            }

            gameObject.SetActive(false);
        }

        /// <summary>
        /// Shows "MAX" at maximum level. The button is coloured active only when runes cover the
        /// cost and the artifact is below maximum level.
        /// </summary>
        private void upateCostView()
        {
            var data = mArtifactCard.getData();
            if (data.isMaxLevel())
            {
                artifactRemakeCost.text = "MAX";
            }
            else
            {
                artifactRemakeCost.text = LogicGeneral.formatUnit(mCost.ToString("#"), 3);
            }

            

            CurrencyGroup c = GameData.getInstance().getCurrencyGroup();

            if (c.getCurrentRune() >= mCost && !data.isMaxLevel())
            {
                buttonRemake.SwitchButtonColor(true);
            }
            else
            {
                buttonRemake.SwitchButtonColor(false);
            }
        }
    }
}
