/*
 * Lets the player keep an artifact or replace it with a rerolled one. setInfo resets both card
 * positions and fills names, icons, descriptions and stars for the current and new data. onDidShow
 * plays the opening Spine effect, slides the new card in and then reveals the current card; a tap
 * outside jumps straight to that end state. Choosing a card sets mSelected and calls hidePanel,
 * which flies a copy of the chosen icon to the originating artifact card while the popup closes.
 */
using Spine;
using Spine.Unity;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Utilities.Common;
namespace IdleDefense
{
    public class RerollArtifactPopup : BasePanel
    {
        #region Serialized Variable

        [Header("* Item 1")]
        [SerializeField] private CanvasGroup mStarsGroup1;         // used to show or hide stars of current artifact
        [SerializeField] private HorizontalLayoutGroup mStarsGrid1;
        [SerializeField] private GameObject mItem1;                // object for arranging layout

        [SerializeField] private Image mImgIconBg1; // backgroung icon of current atrifact
        [SerializeField] private Image mImgIcon1;   // icon of current artifact
        [SerializeField] private Text mTxtName1; // name of current artifact
        [SerializeField] private Text mTxtDescription1; // description of current artifact
        [SerializeField] private Button mBtnSelect1; // button for selelcting current artifact
        [SerializeField] private List<Image> mImgStars1;

        [Header("* Item 2")]
        [SerializeField] private CanvasGroup mStarsGroup2;         // used to show or hide stars of new artifact
        [SerializeField] private HorizontalLayoutGroup mStarsGrid2;
        [SerializeField] private GameObject mItem2;                 // object for arranging layout

        [SerializeField] private Image mImgIconBg2; // backgroung icon of new artifact
        [SerializeField] private Image mImgIcon2; // icon of new artifact
        [SerializeField] private Text mTxtName2; // name of new artifact
        [SerializeField] private Text mTxtDescription2; // description of new artifact
        [SerializeField] private Button mBtnSelect2; // button for selelcting new artifact
        [SerializeField] private List<Image> mImgStars2;

        [SerializeField] private Button mBtnTapOutside; // button for tap outside

        [Header("* FX")]
        [SerializeField] private SkeletonGraphic mOpenArtifactFX; // fx when open artifacs
        [SerializeField, SpineAnimation] private string mOpenAnimation;

        [SerializeField] private Transform mStartMoveFXPoint; // start point for new artifact appear
        [SerializeField] private Transform mEndtMoveFXPoint; // end point for new artifact appear

        #endregion
        #region private 

        private ArtifactCard mSelectedArtifactCard; // artifact card wwhen show this popup

        private ArtifactData mCurrentData; // data of current artifact
        private ArtifactData mNewData; // data of new artifact
        private Vector3 mDefaultCurrentCardPos; // default position on layout grid when initilize popup for current artifact card
        private Vector3 mDefaultNewCardPos; // default position on layout grid when initilize popup for new artifact card

        private GameObject mSelectedIcon; // icon of artifact user select, use to move to artifact card
        private Vector3 mSelectedIconPosition; // recorded starte position of selected icon

        private bool mSelected = false;
        #endregion

        public RerollArtifactPopup() { }

        public override void initialize()
        {
            base.initialize();
            // Captured once here so that setInfo can put both cards back after onDidShow or
            // btnTapOutside_Pressed has moved the new card to the FX points.
            mDefaultCurrentCardPos = mItem1.transform.position;
            mDefaultNewCardPos = mItem2.transform.position;

            // The lambdas read the fields at click time, so each button acts on whatever data the
            // latest setInfo call stored.
            mBtnSelect1.onClick.AddListener(() => selectItem(mCurrentData));
            mBtnSelect2.onClick.AddListener(() => selectItem(mNewData));
            mBtnTapOutside.onClick.AddListener(btnTapOutside_Pressed);
        }

        //Refresh popup informations when show
        internal void setInfo(ArtifactData pSrtifact1, ArtifactData pArtifact2, ArtifactCard pSelectedCard)
        {
            mItem1.transform.position = mDefaultCurrentCardPos;
            mItem2.transform.position = mDefaultNewCardPos;

            mBtnSelect1.SetActive(true);
            mBtnSelect2.SetActive(true);
            mImgIcon1.SetActive(true);
            mImgIcon2.SetActive(true);
            mImgIconBg1.SetActive(true);
            mImgIconBg2.SetActive(true);

            // Both cards start hidden. onDidShow reveals the new card first and shows the current
            // card only after the new one has finished moving in.
            mItem2.SetActive(false);
            mItem1.SetActive(false);

            mSelectedArtifactCard = pSelectedCard;

            mCurrentData = pSrtifact1;
            mNewData = pArtifact2;

            //Refresh Artifact 1 Informtaion
            mImgIconBg1.sprite = SpritesCollection.instance.GetArtifactRarityBgIcon(mCurrentData.getRarity());
            mImgIcon1.sprite = mCurrentData.getIcon();
            mTxtName1.text = mCurrentData.getNameWithRarity(false);

            mTxtName1.color = SpritesCollection.instance.GetTxtArtifactColor(mCurrentData.getRarity());
            mTxtName1.ObtainComponent<Outline>().effectColor = SpritesCollection.instance.GetTxtOutlineArtifactColor(mCurrentData.getRarity());

            mTxtDescription1.text = mCurrentData.getInfo().Trim();
            mImgIcon1.preserveAspect = true;

            //Refresh Artifact 2 Informtaion
            mImgIconBg2.sprite = SpritesCollection.instance.GetArtifactRarityBgIcon(mNewData.getRarity());
            mImgIcon2.sprite = mNewData.getIcon();
            mTxtName2.text = mNewData.getNameWithRarity(false);

            mTxtName2.color = SpritesCollection.instance.GetTxtArtifactColor(mNewData.getRarity());
            mTxtName2.ObtainComponent<Outline>().effectColor = SpritesCollection.instance.GetTxtOutlineArtifactColor(mNewData.getRarity());

            mTxtDescription2.text = mNewData.getInfo().Trim();
            mImgIcon2.preserveAspect = true;

            this.displayStars2(mCurrentData.getStars(), this.mImgStars1, this.mStarsGrid1);
            this.displayStars2(mNewData.getStars(), this.mImgStars2, this.mStarsGrid2);
            // Cleared so that hidePanel does nothing until the player picks a card.
            mSelected = false;
        }

        // Hide popup with animation
        public override void hidePanel()
        {
            // Returns early before a selection and while an earlier close is still running, so
            // closing only happens through selectItem and only one close runs at a time.
            if (!mSelected || mProcess)
            {
                return;
            }

            if (mBtnClose != null)
            {
                mBtnClose.onClick.RemoveListener(hidePanel);
            }

            mProcess = true;

            // create icon for animation to moving to selected artifact card
            var iconFx = GameObject.Instantiate<GameObject>(mSelectedIcon.gameObject);
            // The clone is reparented to this panel's parent so it sits outside the closing popup.
            // It is forced to full scale and opaque white because showIcon may have left the
            // source partly faded.
            iconFx.transform.SetParent(transform.parent);
            iconFx.transform.position = mSelectedIconPosition;
            iconFx.transform.localScale = Vector3.one;
            iconFx.GetComponent<Image>().color = Color.white;


            mSelectedIcon.SetActive(false);

            var distance = Vector2.Distance(iconFx.transform.position, mSelectedArtifactCard.transform.position);
            // The duration grows with distance at 9 units per second, so a card 4.5 units away
            // gives a 0.5 second flight.
            var time = distance / 9f;

            // Runs independently of the close animation below. On arrival it raises
            // onDidHideEvent, refreshes the target card and destroys the copy.
            LeanTween.move(iconFx, mSelectedArtifactCard.transform.position, time).setEase(LeanTweenType.easeOutCubic).setOnComplete(() =>
            {
                if (onDidHideEvent != null)
                {
                    onDidHideEvent();
                }
                mSelectedArtifactCard.refresh();
                Destroy(iconFx);
            });
            // Closes mMainHub in parallel. onDidHide and the clearing of mProcess happen in this
            // callback, not when the icon lands.
            ralderix.FXController.ClosePopup(mMainHub.transform, () =>
            {
                onDidHide();
                mProcess = false;
            }, null);
        }

        // Do with animations when show popup
        protected override void onDidShow()
        {
            base.onDidShow();

            // The new card is shown without its name, description and select button, placed at the
            // FX start point, and its icon is faded out so the effect can reveal it.
            mItem2.SetActive(true);
            mTxtDescription2.SetActive(false);
            mTxtName2.SetActive(false);
            mBtnSelect2.SetActive(false);

            mItem2.transform.position = mStartMoveFXPoint.position;

            hideIcon();

            mOpenArtifactFX.SetActive(true);
            // The first callback, taking a track entry, slides the new card to the end point in
            // 0.25 seconds, then restores its text and button and shows the current card. The
            // second callback, taking a track entry and an event, fades the icon in.
            mOpenArtifactFX.PlayFromStart(mOpenAnimation, false, (trackEntry) =>
            {
                LeanTween.move(mItem2.gameObject, mEndtMoveFXPoint, 0.25f).setOnUpdate((Vector2 aVec) =>
                {

                }).setOnComplete(() =>
                {
                    mTxtDescription2.SetActive(true);
                    mTxtName2.SetActive(true);
                    mBtnSelect2.SetActive(true);

                    mItem1.SetActive(true);
                });
            }, (trackEntry, e) =>
            {
                // Skipped once btnTapOutside_Pressed has deactivated the effect, since that
                // handler has already shown the icon at full opacity.
                if (mOpenArtifactFX.gameObject.activeSelf)
                {
                    showIcon(true);
                }
            });
        }

        /// <summary>
        /// Makes the new card's icon, background and stars transparent without deactivating them,
        /// so showIcon can fade them back in.
        /// </summary>
        private void hideIcon()
        {
            var color = Color.white;
            color.a = 0;

            mImgIcon2.color = color;
            mImgIconBg2.color = color;
            mStarsGroup2.alpha = 0;
        }

        private void showIcon(bool pTween)
        {
            SoundManager.PlayUISFX(SoundsCollection.KEY.get_new_artifact);

            mImgIcon2.SetActive(true);
            mImgIconBg2.SetActive(true);
            if (pTween)
            {
                // Fades from 0 to 1 over 0.2 seconds. The tween is bound to mImgIcon2's object so
                // the else branch can cancel it.
                LeanTween.value(mImgIcon2.gameObject, 0, 1, 0.2f).setOnUpdate((float val) =>
                {
                    mStarsGroup2.alpha = val;
                    var color = Color.white;
                    color.a = 1 * val;
                    mImgIcon2.color = color;
                    mImgIconBg2.color = color;
                }).setOnComplete(() =>
                {

                });
            }
            else
            {
                // Stops any fade still running so it cannot lower the alpha after the values are
                // set to full.
                LeanTween.cancel(mImgIcon2.gameObject);
                mStarsGroup2.alpha = 1;
                mImgIcon2.color = Color.white;
                mImgIconBg2.color = Color.white;
            }
        }

        // Trigger when user select 1 artifact
        private void selectItem(ArtifactData pArtifactData)
        {
            // Both buttons are hidden first, even when the data is null, so a second click cannot
            // start another selection.
            mBtnSelect1.SetActive(false);
            mBtnSelect2.SetActive(false);

            if (pArtifactData == null)
            {
                Debug.LogError("artifact data can not be null!");
                return;
            }

            // Matched with ==. Keeping the current artifact changes no data and only hides the
            // other card.
            if (pArtifactData == mCurrentData)
            {
                mItem2.SetActive(false);
                mSelectedIcon = mImgIconBg1.gameObject;
                mSelectedIconPosition = mImgIconBg1.transform.position;
            }
            else if (pArtifactData == mNewData)
            {
                // Choosing the new artifact writes it into the current data via reRoll. The
                // artifact group then recalculates its bonus info and runs its unlock-or-upgrade
                // handling before the current card is hidden.
                mCurrentData.reRoll(mNewData);
                mCurrentData.getArtifactGroup().updateBonusInfo();
                mCurrentData.getArtifactGroup().onArtifactUnlockOrUpgrade();
                mItem1.SetActive(false);

                mSelectedIcon = mImgIconBg2.gameObject;
                mSelectedIconPosition = mImgIconBg2.transform.position;
            }
            // Must be set before hidePanel, because its guard rejects the call otherwise.
            mSelected = true;
            hidePanel();
        }

        private void displayStars2(int pNumberStar, List<Image> pStars, HorizontalLayoutGroup pStarsGrid)
        {
            // The grid is enabled before PopulateStars15, which receives it together with the star
            // images and count.
            pStarsGrid.enabled = true;
            SpritesCollection.PopulateStars15(pStars, pNumberStar, pStarsGrid);
        }

        private void btnTapOutside_Pressed()
        {
            // Skips the opening: the icon snaps to full opacity, the effect is hidden, the new
            // card gets its text and button back and the current card appears.
            showIcon(false);
            mOpenArtifactFX.SetActive(false);
            mTxtDescription2.SetActive(true);
            mTxtName2.SetActive(true);
            mBtnSelect2.SetActive(true);

            mItem1.SetActive(true);

            // Cancelling the slide tween and placing the card at the end point gives the same
            // layout the slide would have reached.
            LeanTween.cancel(mItem2.gameObject);
            mItem2.transform.position = mEndtMoveFXPoint.transform.position;
        }
    }
}
