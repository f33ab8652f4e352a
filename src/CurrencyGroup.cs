/*
 * Keeps gold, gems and crystals as BigNumberAlpha values in memory, mirrored into saved string
 * entries, and keeps runes as a saved float. Add and pay methods change the in-memory value; a
 * change handler then writes the formatted string back, saves it and raises a change event. load
 * and resetData rebuild the in-memory values from the stored strings, so after loading those
 * strings decide the balances.
 */
using System;
using ralderix;
namespace IdleDefense
{
    public class CurrencyGroup : DataGroup
    {
        // Currency tags of dropped items, numbered as ID.ID_GOLD etc. (the ID_* below are save keys).
        public const int GOLD = ID.ID_GOLD;
        public const int GEM = ID.ID_GEM;
        public const int HOLYWATER = ID.ID_RUNE;
        public const int EMERALD = ID.ID_CRYSTAL;
        private const int ID_GOLD = 0;
        private const int ID_GEM = 1;
        /// <summary>
        /// Key of a long rune value that load moves into the float rune entry.
        /// </summary>
        private const int ID_RUNE_EX = 2;
        private const int ID_CRYSTAL = 3;
        private const int ID_RUNE = 4;

        /// <summary>
        /// Stored as comma-formatted text, which updateValues parses back into BigNumberAlpha.
        /// </summary>
        private StringData mCurrentGold;
        private StringData mCurrentGem;
        private StringData mCurrentCrystal;
        //ID_RUNE
        private FloatData mCurrentRune;

        private LongData mCurrentRuneEx;
        private BigNumberAlpha mGoldValue;
        private BigNumberAlpha mGemValue;
        private BigNumberAlpha mCrystalValue;

        public CurrencyGroup(int pId)
            : base(pId)
        {
            mCurrentGold = addData<StringData>(StringData.create(ID_GOLD, "0"));
            mCurrentGem = addData<StringData>(StringData.create(ID_GEM, "0"));
            mCurrentRuneEx = addData<LongData>(LongData.create(ID_RUNE_EX));
            mCurrentCrystal = addData<StringData>(StringData.create(ID_CRYSTAL, "0"));
            mCurrentRune = addData<FloatData>(FloatData.create(ID_RUNE));
            // These stay zero until load or resetData parses the stored strings.
            mGoldValue = new BigNumberAlpha();
            mGemValue = new BigNumberAlpha();
            mCrystalValue = new BigNumberAlpha();
        }

        public string getCurrentGold()
        {
            return mCurrentGold.getValue();
        }

        public string getCurrentGem()
        {
            // An empty or null stored gem string reads as "0"; the gold and crystal getters have
            // no such fallback.
            if (string.IsNullOrEmpty(mCurrentGem.getValue()))
            {
                return "0";
            }
            return mCurrentGem.getValue();
        }

        public string getCurrentCrystal()
        {
            return mCurrentCrystal.getValue();
        }

        public string getGoldDistplay()
        {
            return mGoldValue.GetKKKString();
        }

        public string getGemDisplay()
        {
            return mGemValue.GetString(isCommaUsed: true);
        }

        public string getCrystalDisplay()
        {
            return mCrystalValue.GetString(isCommaUsed: true);
        }

        public void addGold(BigNumberAlpha pGold)
        {
            // A zero amount is ignored, so nothing is saved and no event fires. Negative amounts
            // are added like any other.
            if (pGold.CompareTo(0) != 0)
            {
                mGoldValue.Add(pGold);
                onGoldChange(pGold);
            }
        }

        public void addGem(BigNumberAlpha pGem)
        {
            if (pGem.CompareTo(0) != 0)
            {
                mGemValue.Add(pGem);
                onGemChange(pGem);
            }
        }

        public void addCrystal(BigNumberAlpha pCrystal)
        {
            if (pCrystal.CompareTo(0) != 0)
            {
                mCrystalValue.Add(pCrystal);
                onCrystalChange(pCrystal);
            }
        }

        public bool canPayGold(BigNumberAlpha pGold)
        {
            return mGoldValue.CompareTo(pGold) >= 0;
        }

        public bool canPayGem(BigNumberAlpha pGem)
        {
            return mGemValue.CompareTo(pGem) >= 0;
        }

        public bool canPayCrystal(BigNumberAlpha pGem)
        {
            return mCrystalValue.CompareTo(pGem) >= 0;
        }

        public bool canPayRune(float pRune)
        {
            return mCurrentRune.getValue().CompareTo(pRune) >= 0;
        }

        public bool payGold(BigNumberAlpha pGold)
        {
            if (canPayGold(pGold))
            {
                // A zero cost succeeds when the comparison passes but skips saving and the event.
                // A real payment raises GoldChangeEvent with null.
                if (pGold.CompareTo(0) != 0)
                {
                    mGoldValue.Subtract(pGold);
                    onGoldChange(null);
                }
                return true;
            }
            return false;
        }

        public bool payGem(BigNumberAlpha pGem)
        {
            // A zero cost returns true at once. A failed payment leaves the balance and the saved
            // value unchanged.
            if (pGem.CompareTo(0) != 0)
            {
                if (mGemValue.CompareTo(pGem) >= 0)
                {

                    mGemValue.Subtract(pGem);
                    onGemChange(null);
                    return true;
                }
                return false;
            }
            return true;
        }

        public bool payCrystal(BigNumberAlpha pGem)
        {
            if (pGem.CompareTo(0) != 0)
            {
                if (mCrystalValue.CompareTo(pGem) >= 0)
                {

                    mCrystalValue.Subtract(pGem);
                    onCrystalChange(null);
                    return true;
                }
                return false;
            }
            return true;
        }

        public float getCurrentRune()
        {
            return mCurrentRune.getValue();
        }

        public void addRune(float pRune)
        {
            mCurrentRune.addValue(pRune);
            mCurrentRune.save();
            onRuneChanged();
        }

        public bool payRune(float pRune)
        {
            // Paying adds the negative amount, which saves and raises RuneChangeEvent. Zero
            // returns true without either.
            if (pRune != 0)
            {
                if (getCurrentRune() >= pRune)
                {
                    addRune(-pRune);
                    return true;
                }
                return false;
            }
            return true;
        }

        public override void load()
        {
            base.load();
            // Example: a stored rune-ex of 40 with rune 10 becomes rune 40 and rune-ex 0. When
            // rune-ex is smaller, both are left as stored. This runs before updateValues.
            long tmpRuneEx = mCurrentRuneEx.getValue();

            //Rune's Fix, Trick, base on it's NEW VALUE
            if (tmpRuneEx >= getCurrentRune())
            {
                mCurrentRuneEx.setValue(0);
                mCurrentRune.setValue(tmpRuneEx);
            }

            updateValues();
        }

        public override void resetData()
        {
            base.resetData();
            updateValues();
        }

        private void onGoldChange(BigNumberAlpha pAddedGold)
        {
            //save gold
            mCurrentGold.setValue(mGoldValue.GetString(isCommaUsed: true));
            mCurrentGold.save();
            RGame.raiseEvent(new GoldChangeEvent(pAddedGold));
            // Only positive additions count toward the gold achievement; payments and prestige
            // pass null.
            if (pAddedGold != null && pAddedGold.CompareTo(0) > 0)
            {
                GameData.getInstance().objectiveGroup.addAchievementGoldCount(pAddedGold);
            }
        }

        private void onGemChange(BigNumberAlpha pAddedGem)
        {
            //save gem
            mCurrentGem.setValue(mGemValue.GetString(isCommaUsed: true));
            mCurrentGem.save();
            RGame.raiseEvent(new GemChangeEvent(pAddedGem));
        }

        private void onCrystalChange(BigNumberAlpha pAddCrystal)
        {
            //save crystal
            mCurrentCrystal.setValue(mCrystalValue.GetString(isCommaUsed: true));
            mCurrentCrystal.save();
            RGame.raiseEvent(new CrystalChangeEvent(pAddCrystal));
        }

        private void onRuneChanged()
        {
            RGame.raiseEvent(new RuneChangeEvent());
        }

        private void updateValues()
        {
            // Reads back the strings written by the change handlers.
            mGoldValue = BigNumberAlpha.Create(getCurrentGold());
            mGemValue = BigNumberAlpha.Create(getCurrentGem());
            mCrystalValue = BigNumberAlpha.Create(getCurrentCrystal());
        }

        public void prestige()
        {
            // Prestige zeroes only gold. The null argument saves the value and raises
            // GoldChangeEvent without counting toward the gold achievement.
            mGoldValue = new BigNumberAlpha();
            onGoldChange(null);
        }
    }
}
