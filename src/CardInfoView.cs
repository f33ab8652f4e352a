/*
 * Shows a character's card: a frame sprite picked from lock state and rarity, a rank label, a fill
 * bar sized by collection progress, and a collect-status text. setData stores the data and redraws
 * at once, and refresh redraws from the stored data, so data changes only appear after one of
 * these calls. setVisible toggles all five widgets together without redrawing.
 */
using UnityEngine;
using UnityEngine.UI;

namespace IdleDefense {
    public class CardInfoView : MonoBehaviour {
        public Text rankText;
        public Image cardProgress;
        public RectTransform cardProgressRoot;
        public Image cardProgressFrame;
        public Text cardCollectStatus;

        [Header("Assign Fields")]
        public Sprite normalProgressFrame;
        public Sprite rareProgressFrame;
        public Sprite epicProgressFrame;
        public Sprite lockProgressFrame;

        /// <summary>
        /// Last data given to setData; refresh reuses it, and while it is null updateInfo draws
        /// nothing.
        /// </summary>
        private CharacterData mData;

        public CardInfoView setData(CharacterData pData) {
            this.mData = pData;
            updateInfo();
            return this;
        }

        public CardInfoView setVisible(bool pVisible) {
            ralderix.UIHelper.setVisible(rankText, pVisible);
            ralderix.UIHelper.setVisible(cardProgress, pVisible);
            ralderix.UIHelper.setVisible(cardProgressRoot, pVisible);
            ralderix.UIHelper.setVisible(cardProgressFrame, pVisible);
            ralderix.UIHelper.setVisible(cardCollectStatus, pVisible);
            return this;
        }

        void updateInfo() {
            if (mData != null) {
                if (cardProgressFrame != null) {
                    // Start from the lock frame, which stays only when the card is locked and a
                    // lock frame is assigned; otherwise rarity decides: 1 gives the rare frame, 2
                    // the epic frame, and any other value, such as 0 or 3, the normal frame.
                    var sprite = lockProgressFrame;

                    if (mData.isUnlocked() || sprite == null) {
                        var rarity = mData.getRarity();

                        switch (rarity)
                        {
                            case 1:
                                sprite = rareProgressFrame;
                                break;
                            case 2:
                                sprite = epicProgressFrame;
                                break;
                            default:
                                sprite = normalProgressFrame;
                                break;
                        }
                    }

                    ralderix.UIHelper.setSprite(cardProgressFrame, sprite);
                }

                if (rankText) {
                    // The rank label shows only for unlocked or collectable cards, and a rank
                    // below 1 is displayed as 1, so a rank of 0 reads "1".
                    ralderix.UIHelper.setVisible(rankText, mData.isUnlocked() || mData.isCollectable());                    
                    ralderix.UIHelper.setText(rankText, ralderix.Utils.formatString("{0}", new object[] { ralderix.MathUtils.max(1, mData.getCurrentRank()) }));

                    var shadow = rankText.GetComponent<Outline>();

                    // An unlocked card's outline takes its rarity colour, and a locked one gets
                    // black.
                    if (shadow) {
                        if (mData.isUnlocked()) {
                            shadow.effectColor = LogicGeneral.getRarityColorOutline(mData.getRarity());
                        }
                        else {
                            shadow.effectColor = Color.black;
                        }
                    }
                }

                if (cardProgress != null) {
                    cardProgress.color = LogicGeneral.getRarityColor(mData.getRarity());
                    var size = cardProgress.rectTransform.sizeDelta;
                    // Width is progress times the root's width, with height kept: progress 0.5
                    // with a root 200 wide gives a bar 100 wide.
                    cardProgress.rectTransform.sizeDelta = new Vector2(mData.getCollectedProgress() * cardProgressRoot.sizeDelta.x, size.y);
                }
                
                ralderix.UIHelper.setVisible(cardCollectStatus, mData.isUnlocked() || mData.isCollectable());
                ralderix.UIHelper.setText(cardCollectStatus, mData.getCardCollectStatus());
            }
        }

        public void refresh() {
            setData(mData);
        }
    }
}
