/*
 * Shows a newly obtained artifact in three steps. setInfo fills in the name, description, stars or
 * myth rank, and stores the world position of the target card. When the popup is shown, a Spine
 * animation plays: its event fades the icon in, and its completion shows the text and the submit
 * button. mDone drives hidePanel in two steps: while the reveal is still running, a call only
 * finishes it at once. Once it is done, a call flies a copy of the icon background to the card and
 * closes the popup, with mProcess blocking a second close.
 */
namespace IdleDefense
{
    using System.Collections.Generic;
    using Utilities.Common;
    using ralderix;
    using Spine;
    using Spine.Unity;
    using UnityEngine;
    using UnityEngine.UI;

    public class PurchaseArtifactPopup : BasePanel
    {
        private const float ICON_FX_TIME = 1.5f;

        [Header("* Info")]
        [SerializeField]
        private GameObject mArtifactInfoBox;
        [SerializeField]
        private Image mImgArtifactBg;
        [SerializeField]
        private Image mImgArtifactIcon;
        [SerializeField]
        private Button mBtnSubmit;
        [SerializeField]
        private Text mTxtName;
        [SerializeField]
        private Text mTxtDescription;

        [SerializeField]
        private CanvasGroup mStarsGroup;
        [SerializeField]
        private HorizontalLayoutGroup mStarsGrid;
        [SerializeField]
        private List<Image> mStars;

        [SerializeField]
        private GameObject mMythRankShow;
        [SerializeField]
        private Text mTxtMythRank;

        [Header("* FX")]
        [SerializeField] private SkeletonGraphic mOpenArtifactFX;
        [SerializeField] [SpineAnimation] private string mOpenAnimation;

        /// <summary>
        /// World position that the icon copy flies to when the popup closes.
        /// </summary>
        private Vector3 mCardPosition;
        /// <summary>
        /// False from enable until the icon has been shown or the reveal skipped; while it is
        /// false, hidePanel completes the reveal instead of closing.
        /// </summary>
        private bool mDone;

        protected override void OnEnable()
        {
            // Hides every part before the base enable runs, so nothing appears before the
            // animation reveals it.
            mArtifactInfoBox.SetActive(false);
            mTxtDescription.SetActive(false);
            mTxtName.SetActive(false);
            mBtnSubmit.SetActive(false);
            mImgArtifactIcon.SetActive(false);
            mImgArtifactBg.SetActive(false);
            base.OnEnable();
            mDone = false;
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            mDone = true;
        }

        protected override void onDidShow()
        {
            base.onDidShow();

            mArtifactInfoBox.SetActive(true);
            mOpenArtifactFX.SetActive(true);
            // Makes the icon, background and stars transparent so the animation event can fade
            // them in.
            hideIcon();
            // The first callback shows the text and the button; the second one, which gets a Spine
            // event, shows the icon only if the FX is still active, since skipping deactivates it.
            mOpenArtifactFX.PlayFromStart(mOpenAnimation, false, delegate (TrackEntry trackEntry)
            {
                mTxtDescription.SetActive(true);
                mTxtName.SetActive(true);
                mBtnSubmit.SetActive(true);
            },
            delegate (TrackEntry trackEntry, Spine.Event e)
            {
                if(mOpenArtifactFX.gameObject.activeSelf)
                {
                    showIcon(true);
                }
            });
        }

        public override void initialize()
        {
            base.initialize();

            mType = PanelType.Popup;

            mBtnSubmit.onClick.AddListener(btnSubmit);
        }

        internal void setInfo(ArtifactData artifactData, Vector3 pCardPosition)
        {
            mImgArtifactBg.sprite = SpritesCollection.instance.GetArtifactRarityBgIcon(artifactData.getRarity());
            mImgArtifactIcon.sprite = artifactData.getIcon();
            mTxtDescription.text = artifactData.getInfo().Trim();
            mTxtName.text = artifactData.getNameWithRarity(false);
            mTxtName.color = SpritesCollection.instance.GetTxtArtifactColor(artifactData.getRarity());
            mTxtName.ObtainComponent<Outline>().effectColor = SpritesCollection.instance.GetTxtOutlineArtifactColor(artifactData.getRarity());

            mCardPosition = pCardPosition;
            mImgArtifactIcon.preserveAspect = true;

            // Myth artifacts show a level/max rank instead of stars, and the rank stays hidden at
            // level 0.
            if (artifactData.isMyth())
            {
                mStarsGrid.SetActive(false);
                mTxtMythRank.text = string.Format("{0}/{1}", artifactData.getLevel(), artifactData.getInfoData().maxLevel);
                mMythRankShow.SetActive(artifactData.getLevel() > 0);
            }
            else
            {
                mMythRankShow.SetActive(false);
                mStarsGrid.SetActive(true);
                displayStars2(artifactData.getStars(), mStars, mStarsGrid);
            }
        }

        private void btnSubmit()
        {
            hidePanel();
        }

        #region FX
        private void hideIcon()
        {
            Color pColorTemp = Color.white;
            pColorTemp.a = 0;
            mImgArtifactIcon.color = pColorTemp;
            mImgArtifactBg.color = pColorTemp;
            mStarsGroup.alpha = 0;
        }

        private void showIcon(bool pTween)
        {
            SoundManager.PlayUISFX(SoundsCollection.KEY.get_new_artifact);
            mImgArtifactIcon.SetActive(true);
            mImgArtifactBg.SetActive(true);

            if (pTween)
            {
                // Fades the stars, icon and background from 0 to 1 over 0.2 seconds; mDone becomes
                // true on the first update of the tween.
                LeanTween.value(mImgArtifactIcon.gameObject, 0f, 1f, 0.2f).setOnUpdate(delegate (float val)
                {
                    mStarsGroup.alpha = val;
                    Color pColorTemp = Color.white;
                    pColorTemp.a = 1 * val;
                    mImgArtifactIcon.color = pColorTemp;
                    mImgArtifactBg.color = pColorTemp;
                    mDone = true;
                });
            }
            else
            {
                // Cancels any fade still running on the icon before setting everything to full
                // opacity.
                LeanTween.cancel(mImgArtifactIcon.gameObject);
                mStarsGroup.alpha = 1.0f;
                mImgArtifactIcon.color = Color.white;
                mImgArtifactBg.color = Color.white;
                mDone = true;
            }
        }
        #endregion
        public override void hidePanel()
        {
            if(!mDone)
            {
                // First press while the reveal runs: stops the FX, shows everything at once and
                // returns without closing.
                mOpenArtifactFX.SetActive(false);
                showIcon(false);
                mTxtDescription.SetActive(true);
                mTxtName.SetActive(true);
                mBtnSubmit.SetActive(true);
                return;
            }
            if (!mDone || mProcess) return;
            if (mBtnClose != null)
            {
                // Removing the close listener keeps further close presses from calling this again
                // during the flight.
                mBtnClose.onClick.RemoveListener(hidePanel);
            }
            mProcess = true;
            GameObject iconFx = Instantiate(mImgArtifactBg.gameObject);
            // The clone is parented outside the popup so it survives the close, and the original
            // background is hidden.
            iconFx.transform.SetParent(this.transform.parent);
            iconFx.transform.position = mImgArtifactBg.transform.position;
            iconFx.transform.localScale = Vector3.one;
            iconFx.GetComponent<Image>().color = Color.white;
            mImgArtifactBg.SetActive(false);
            float distance = Vector2.Distance(iconFx.transform.position, mCardPosition);
            // Flight time grows with distance: 4.5 world units take 0.5 seconds.
            float time = distance / 9f;

            // onDidHideEvent fires when the flight ends, while onDidHide runs when the close
            // effect finishes; the two happen at separate moments.
            LeanTween.move(iconFx, mCardPosition, time).setEase(LeanTweenType.easeOutCubic).setOnComplete(() =>
            {
                if (onDidHideEvent != null)
                {
                    onDidHideEvent();
                }
                Destroy(iconFx);
            });

            FXController.ClosePopup(mMainHub.transform, () =>
            {
                onDidHide();
                mProcess = false;
            });
        }

        private void displayStars2(int pNumberStar, List<Image> pStars, HorizontalLayoutGroup pStarsGrid)
        {
            pStarsGrid.enabled = true;
            // The layout group is enabled before the stars are filled in.
            SpritesCollection.PopulateStars15(pStars, pNumberStar, pStarsGrid);
        }
    }
}
