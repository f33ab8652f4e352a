/*
 * Shows what a reset achieves and offers a free reset, plus a gem-paid one once the prestige
 * option is unlocked. show builds four info lines from boss kills, stage progress and the rune
 * total, refills the note list, then sizes the panel and fills the paid option's description and
 * affordability. While the panel is enabled and the option is unlocked, stage and gem events keep
 * that description and the price button current. Both reset buttons call GameManager.prestige and
 * then hide the ArtifactView passed to setArtifactView.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Utilities.Common;

namespace IdleDefense
{
    public class ResetDetailPopup : BasePanel
    {
        #region Constants
        /// <summary>
        /// MIN_HEIGHT is used when only the free reset is offered, MAX_HEIGHT when the paid reset
        /// row is shown.
        /// </summary>
        private const int WIDTH = 900;
        private const int MIN_HEIGHT = 760;
        private const int MAX_HEIGHT = 925;
        #endregion
        #region Serialized Variables

        [SerializeField]
        private Text mTxtTitle;
        [SerializeField]
        private List<AdventureInfoNote> mResetNotes;
        [SerializeField]
        private Transform mNotesGrid;
        [SerializeField]
        private Button mBtnReset;
        [SerializeField]
        private Button mBtnClose2;
        [SerializeField]
        private Button mBtnResetWithCost;
        [SerializeField]
        private Text mTxtOptionDescription;
        [SerializeField]
        private Text mTxtPrice;

        #endregion
        #region Private Variables
        private ArtifactView mArtifactView;
        private PriceButton mPBtnResetWithCost;
        #endregion
        #region Nested Types
        /// <summary>
        /// One info line. The icon is left null for the text-only lines.
        /// </summary>
        public class AdventureInfoLine
        {
            public string description;
            public Sprite icon;
        }
        #endregion

        /// <summary>
        /// Fetched on every access rather than cached.
        /// </summary>
        private GameData mGameData { get { return GameData.getInstance(); } }

        private void Start()
        {
            mTxtTitle.text = Lang.get(164).ToUpper();
            mBtnClose2.onClick.AddListener(hidePanel);
        }

        protected override void OnEnable()
        {
            base.OnEnable();

            // Events are subscribed only when the paid reset exists, since their handlers only
            // update its description and button.
            if (mGameData.getGamePlayGroup().unlockedPresstigeOption())
            {
                ralderix.RGame.addListener<StageChangeEvent>(onStageChanged);
                ralderix.RGame.addListener<GemChangeEvent>(onGemChanged);
            }
        }

        protected override void OnDisable()
        {
            if (mGameData.getGamePlayGroup().unlockedPresstigeOption())
            {
                ralderix.RGame.removeListener<StageChangeEvent>(onStageChanged);
                ralderix.RGame.removeListener<GemChangeEvent>(onGemChanged);
            }
        }

        public override void initialize()
        {
            base.initialize();

            mResetNotes.Free();
            mBtnReset.onClick.AddListener(btnReset_Pressed);

            // The first callback runs the paid reset. The second opens the store panel targeted at
            // store 3.
            mPBtnResetWithCost = new PriceButton(mBtnResetWithCost, btnResetWithCost_Pressed, () =>
            {
                MenuUI.instance.storePanel.setTargetStore(3, true);
                MenuUI.instance.showStorePanel();
            });
            mPBtnResetWithCost.SwithButton(CommonConfig.ButtonType.PurpleButtonB);
        }

        /// <summary>
        /// Must be called before either reset button is pressed, since both handlers call hideScene
        /// on this view.
        /// </summary>
        public void setArtifactView(ArtifactView pArtifactView)
        {
            mArtifactView = pArtifactView;
        }

        public void show()
        {
            var gameData = GameData.getInstance();
            var artifactGroup = gameData.getArtifactGroup();
            var rewardGroup = gameData.rewardGroup;

            var currentWave = gameData.getGamePlayGroup().getCurrentWave();
            var currentStage = GameManager.instance.currentStage;

            // currentRune is the base amount and bonusRune the extra from the allies artifact
            // bonus, so their sum is the boosted amount. For example, base 100 and boosted 130
            // give bonusRune 30, and with 20 saved rune the total is 150.
            var currentRune = LogicGeneral.calcRunePoint(currentWave, 0);
            var bonusRune = LogicGeneral.calcRunePoint(currentWave, artifactGroup.getAlliesArtifactBonus().getAttribute((int)Define.BonusType.AlliesRuneIncrease)) - currentRune;
            var currentSavedRune = currentRune + bonusRune + rewardGroup.getSavedRune();

            List<AdventureInfoLine> infoList = new List<AdventureInfoLine>();

            int defeatCount = gameData.playTrackingGroup.bossKillCount;
            // Singular wording is used for 0 or 1, so zero kills reads "Defeat 0 boss".
            infoList.Add(new AdventureInfoLine
            {
                description = defeatCount > 1 ? string.Format("Defeat {0} bosses", defeatCount) : string.Format("Defeat {0} boss", defeatCount),
            });
            // currentStage minus one counts finished stages, so stage 1 reads "Complete 0 stages".
            infoList.Add(new AdventureInfoLine
            {
                description = string.Format("Complete {0} stages", (currentStage - 1)),
            });
            infoList.Add(new AdventureInfoLine
            {
                description = string.Format("Collect {0}", LogicGeneral.formatUnit(currentSavedRune.ToString("#"), 3)),
                icon = SpritesCollection.instance.GetCommonIcon("iconFoodSmall"),
            });
            PowerUpData data = gameData.getPowerUpGroup().getPowerUpById((int)Define.PowerUpType.RuneIncrease);
            infoList.Add(new AdventureInfoLine
            {
                description = string.Format("Collect {0}", 1),
                icon = data.getIcon(),
            });

            // The showPanel override only calls onDidShow, without animation.
            showPanel();
            // The first note is the template for every obtained note, so mResetNotes must hold at
            // least one entry.
            mResetNotes.Free();
            for (int count = 0; count < infoList.Count; count++)
            {
                var item = mResetNotes.Obtain(mResetNotes[0].gameObject, mNotesGrid);
                item.setInfo(count, infoList[count]);
                     item.SetActive(true);
                item.transform.Reset();
            }

            // A fifth note with index 4 and null info follows the four real lines.
            if (infoList.Count == 4)
            {
                var item = mResetNotes.Obtain(mResetNotes[0].gameObject, mNotesGrid); // dump data
                item.setInfo(4, null);
                item.SetActive(true);
                item.transform.Reset();
            }
            
            if (mGameData.getGamePlayGroup().unlockedPresstigeOption())
            {
                // The displayed price of 100 matches the gem amount checked here and paid in
                // btnResetWithCost_Pressed.
                mTxtPrice.text = 100.ToString();
                mBtnResetWithCost.transform.parent.SetActive(true);
                mMainHub.GetComponent<RectTransform>().sizeDelta = new Vector2(WIDTH, MAX_HEIGHT);
                var resetPoint = LogicGeneral.calcResetPoint();
                // Lang entry 439 is formatted with the reset point's x, the doubled rune total and
                // the currency label, so a total of 150 shows as 300.
                mTxtOptionDescription.text = string.Format(Lang.get(439), resetPoint.x,
                    LogicGeneral.formatUnit((currentSavedRune * 2).ToString("#"), 3), "<color=#00ffffff>holydrops</color>");

                bool canAfford = mGameData.getCurrencyGroup().canPayGem(new ralderix.BigNumberAlpha(100));
                mPBtnResetWithCost.SetPayable(canAfford);
            }
            else
            {
                mBtnResetWithCost.transform.parent.SetActive(false);
                mMainHub.GetComponent<RectTransform>().sizeDelta = new Vector2(WIDTH, MIN_HEIGHT);
            }
        }

        /// <summary>
        /// Both overrides skip any animation and go straight to the hide or show callbacks.
        /// </summary>
        public override void hidePanel()
        {
            onDidHide();
        }

        protected override void showPanel()
        {
            onDidShow();
        }

        private void btnReset_Pressed()
        {
            // The free reset passes false and a zero vector, unlike the paid path, which passes
            // the computed reset point.
            GameManager.instance.prestige(false, new Vector2());
            mArtifactView.hideScene();
        }

        private void btnResetWithCost_Pressed()
        {
            RFirebaseManager.LogEvent("reset_by_gem", true, true);
            // The same 100 gems shown on the button are deducted before prestige runs.
            GameData.getInstance().getCurrencyGroup().payGem(new ralderix.BigNumberAlpha(100));

            var resetPoint = LogicGeneral.calcResetPoint();
            GameManager.instance.prestige(true, resetPoint);
            mArtifactView.hideScene();
        }

        internal Button getResetButton()
        {
            return this.mBtnReset;
        }

        private void onStageChanged(StageChangeEvent e)
        {
            // Repeats the rune total from show so the paid-option description follows the new
            // stage. The notes are not rebuilt.
            var gameData = GameData.getInstance();
            var artifactGroup = gameData.getArtifactGroup();
            var rewardGroup = gameData.rewardGroup;

            var currentWave = gameData.getGamePlayGroup().getCurrentWave();
            var currentStage = GameManager.instance.currentStage;

            var currentRune = LogicGeneral.calcRunePoint(currentWave, 0);
            var bonusRune = LogicGeneral.calcRunePoint(currentWave, artifactGroup.getAlliesArtifactBonus().getAttribute((int)Define.BonusType.AlliesRuneIncrease)) - currentRune;
            var currentSavedRune = currentRune + bonusRune + rewardGroup.getSavedRune();

            var resetPoint = LogicGeneral.calcResetPoint();
            mTxtOptionDescription.text = string.Format(Lang.get(439), resetPoint.x,
                LogicGeneral.formatUnit((currentSavedRune * 2).ToString("#"), 3), "Holy Drops");
        }

        private void onGemChanged(GemChangeEvent e)
        {
            // Rechecks the 100 gem price whenever the gem balance changes, so the button's payable
            // state stays current.
            bool canAfford = GameData.getInstance().getCurrencyGroup().canPayGem(new ralderix.BigNumberAlpha(100));
            mPBtnResetWithCost.SetPayable(canAfford);
        }
    }
}
