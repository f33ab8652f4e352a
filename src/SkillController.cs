/*
 * Holds a character's equipped skills in equip order and passes game events on to them. The owner
 * wires it with setCharacter, init (which stores the animation controller and subscribes to death
 * and spawn events) and optional setters, then equips skills. equipSkill hands each skill the
 * character and animation controller current at that moment. Each managed update ticks the enabled
 * skills, reports active skills' fill to the progress callback, counts down the cast timer that
 * onDoSkill starts, and ticks the aura.
 */
namespace IdleDefense
{

    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.Events;
    using ralderix;

    public abstract class SkillController : MonoBehaviour
    {

        /// <summary>
        /// Equip order matters: index 0 is what getActiveSkill returns, and the first match wins in
        /// getSkill, doSkillManual and onAttack. The list is null until the first equipSkill, and
        /// every loop checks for that.
        /// </summary>
        private List<SkillBehavior> mSkillList;
        private System.Action<float> mSkillProgressUpdate;

        public UnityAction onJustActived;

        private SkillAura mSkillAura;

        private GameCharacterController mCharacter;
        private AnimationController mAnimationController;
        /// <summary>
        /// Seconds left in the current cast; onSkillCastFinished fires when this reaches zero or
        /// below. clearAllSkills resets it.
        /// </summary>
        private float mCastingSkillSecondRemain;

        public SkillController setCharacter(GameCharacterController pCharacter)
        {
            mCharacter = pCharacter;
            // Returns this so the setters can be chained.
            return this;
        }

        public GameCharacterController getCharacter()
        {
            return mCharacter;
        }

        public void setSkillProgressUpdate(System.Action<float> pSkillProgressUpdate)
        {
            mSkillProgressUpdate = pSkillProgressUpdate;
        }

        public SkillController setSkillAura(SkillAura pSkillAura)
        {
            mSkillAura = pSkillAura;
            return this;
        }

        public T getSkill<T>() where T : SkillBehavior
        {
            if (mSkillList != null)
            {
                int mSkillCount = mSkillList.Count;
                for (int mSkillIndex = 0; mSkillIndex < mSkillCount; ++mSkillIndex)
                {
                    var skill = mSkillList[mSkillIndex];
                    // Also matches subclasses of T. Returns the first match in equip order, or
                    // null when there is no match or no list.
                    if (skill is T)
                    {
                        return skill as T;
                    }
                }
            }

            return null;
        }

        public SkillBehavior getActiveSkill()
        {
            if (mSkillList != null && mSkillList.Count > 0)
            {
                return mSkillList[0];
            }

            return null;
        }

        /// <summary>
        /// Sums only enabled skills. Example: enabled skills giving 5 and 3 plus a disabled one
        /// giving 7 return 8. With no list the result is 0.
        /// </summary>
        public long getEffectValue(int pId, bool pUseSkill)
        {
            long effectValue = 0;
            if (mSkillList != null)
            {
                for (int skillCount = mSkillList.Count, skillIndex = 0; skillIndex < skillCount; ++skillIndex)
                {
                    var skill = mSkillList[skillIndex];
                    if (skill.isEnable())
                    {
                        effectValue += skill.getEffectValue(pId, pUseSkill);
                    }
                }
            }
            return effectValue;
        }
        /// <summary>
        /// Called whenever the game begin or restart.
        /// </summary>
        public void resetGame()
        {
            // Only hides the aura; skills and the cast timer are left unchanged.
            UIHelper.setVisible(mSkillAura, false);
        }

        public void resetAllSkills(bool pActiveOnly)
        {
            if (mSkillList != null)
            {
                for (int skillCount = mSkillList.Count, skillIndex = 0; skillIndex < skillCount; ++skillIndex)
                {
                    var skill = mSkillList[skillIndex];
                    // With pActiveOnly set, only skills whose data is of the active type are
                    // reset. Otherwise every skill is reset, enabled or not.
                    if (pActiveOnly)
                    {
                        if (skill.getSkillData().isActiveType())
                        {
                            skill.resetSkill();
                        }
                    }
                    else
                    {
                        skill.resetSkill();
                    }
                }
            }
        }

        public void resetSkillCooldown(bool pActiveOnly)
        {
            if (mSkillList != null)
            {
                for (int skillCount = mSkillList.Count, skillIndex = 0; skillIndex < skillCount; ++skillIndex)
                {
                    var skill = mSkillList[skillIndex];
                    if (pActiveOnly)
                    {
                        if (skill.getSkillData().isActiveType())
                        {
                            skill.resetSkillCooldown();
                        }
                    }
                    else
                    {
                        skill.resetSkillCooldown();
                    }
                }
            }
        }

        private void OnDestroy()
        {
            // Removes the handlers that init added, through the event dispatcher, and only while
            // an RGame instance still exists.
            RGame rGame = RGame.getInstance();
            if (rGame != null)
            {
                rGame.getEventDispatcher().removeListener<GameCharacterDeath>(onAnCharacterDeath);
                rGame.getEventDispatcher().removeListener<GameCharacterSpawn>(onAnCharacterSpawn);
            }
        }

        /// <summary>
        /// For prefab that has been initiated.
        /// </summary>
        public virtual void onManagedUpdate(float pSecondsElapsed)
        {
            if (mSkillList != null)
            {
                int mSkillCount = mSkillList.Count;
                for (int mSkillIndex = 0; mSkillIndex < mSkillCount; mSkillIndex++)
                {
                    var skill = mSkillList[mSkillIndex];
                    if (skill.isEnable())
                    {
                        skill.onManagedUpdate(pSecondsElapsed);
                        // If several active skills are enabled, each reports in turn, and the bar
                        // is left with the last one's fill this frame.
                        if (skill.getSkillData().isActiveType())
                        {
                            updateSkillProgress(skill.getFillPercentage());
                        }
                    }
                }

                // The countdown runs only when a list exists. onSkillCastFinished runs once, on
                // the update that takes the remainder to zero or below; later updates skip this
                // block while the value is not positive.
                if (mCastingSkillSecondRemain > 0)
                {
                    mCastingSkillSecondRemain -= pSecondsElapsed;
                    if (mCastingSkillSecondRemain <= 0)
                    {
                        onSkillCastFinished();
                    }
                }
            }

            // The aura is ticked even when no skills are equipped.
            if (mSkillAura)
            {
                mSkillAura.onManagedUpdate(pSecondsElapsed);
            }
        }

        public void equipSkill(SkillBehavior pSkill)
        {
            if (mSkillList == null)
            {
                mSkillList = new List<SkillBehavior>();
            }
            // The list stores what the skill's setUp returns, built from mCharacter and
            // mAnimationController, so setCharacter and init should come first.
            mSkillList.Add(pSkill.setUp(mCharacter, mAnimationController));
        }

        public void clearAllSkills()
        {
            if (mSkillList != null)
            {
                for (int mSkillCount = mSkillList.Count, mSkillIndex = 0; mSkillIndex < mSkillCount; mSkillIndex++)
                {
                    var skill = mSkillList[mSkillIndex];
                    // Animation events are unregistered before the list is cleared. The cast timer
                    // is zeroed so that a pending cast finish does not fire later.
                    skill.unRegisterAnimationEvent();
                }
                mSkillList.Clear();
            }
            mCastingSkillSecondRemain = 0;
        }

        /// <summary>
        /// Do the first skill that can be do if pActiveOnly == false, other wise do the first skill that can do and of type Active.
        /// </summary>
        /// <returns>
        /// true: if some skill has been do otherwise false.
        ///
        /// </returns>
        public bool doSkillManual(bool pActiveOnly)
        {
            if (mSkillList != null)
            {
                for (int mSkillCount = mSkillList.Count, mSkillIndex = 0; mSkillIndex < mSkillCount; mSkillIndex++)
                {
                    var skill = mSkillList[mSkillIndex];
                    // With pActiveOnly set, only active-type skills are considered, and canDoSkill
                    // must also pass. At most one skill runs per call.
                    bool checkCanDo = (pActiveOnly ? skill.getSkillData().isActiveType() : true) && skill.canDoSkill();
                    if (checkCanDo)
                    {
                        // onJustActived fires before the skill's own doSkillManual.
                        if (onJustActived != null)
                        {
                            onJustActived();
                        }

                        skill.doSkillManual();
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Update progress of skill bar.
        /// </summary>
        private void updateSkillProgress(float pFillPercentage)
        {
            if (mSkillProgressUpdate != null)
            {
                mSkillProgressUpdate(pFillPercentage);
            }
        }

        public void onCharacterDeath()
        {
            // Only the aura reacts here; skills hear about deaths through the dispatched event
            // instead.
            if (mSkillAura)
            {
                mSkillAura.disappear();
            }
        }

        public void onDoSkill(SkillData pSkillData, float pCastSkillSeconds)
        {
            // If no aura is set, one is obtained from the character's info for its character type,
            // which requires setCharacter to have run first.
            if (mSkillAura == null)
            {
                mSkillAura = mCharacter.getGameCharacterInfo().activeSkillAura(mCharacter.getCharacterType());
            }

            if (mSkillAura)
            {
                mSkillAura.appear(pSkillData);
                // The aura hides after the cast time, or after the skill's duration when the cast
                // time is zero or less.
                mSkillAura.disappearDelay(pCastSkillSeconds <= 0 ? pSkillData.getDuration() : pCastSkillSeconds);
                mCastingSkillSecondRemain = pCastSkillSeconds;
                // A cast time of zero or less finishes the cast at once instead of through the
                // countdown. The timer and the finish both happen only when an aura is present.
                if (mCastingSkillSecondRemain <= 0)
                {
                    onSkillCastFinished();
                }
            }
        }

        public virtual void init(GameManager pGameManager, AnimationController pAnimationController)
        {
            mAnimationController = pAnimationController;
            RGame.addListener<GameCharacterDeath>(onAnCharacterDeath);
            RGame.addListener<GameCharacterSpawn>(onAnCharacterSpawn);
        }

        public abstract void refreshEquip(CharacterData pCharacterData);


        /// <summary>
        /// Forwards each dispatched GameCharacterDeath event to enabled skills, without checking
        /// here whether the event is about this character.
        /// </summary>
        void onAnCharacterDeath(GameCharacterDeath pEvent)
        {
            if (mSkillList != null)
            {
                int mSkillCount = mSkillList.Count;
                for (int mSkillIndex = 0; mSkillIndex < mSkillCount; mSkillIndex++)
                {
                    var skill = mSkillList[mSkillIndex];
                    if (skill.isEnable())
                    {
                        skill.onAnCharacterDeath(pEvent);
                    }
                }
            }
        }

        void onAnCharacterSpawn(GameCharacterSpawn pEvent)
        {
            if (mSkillList != null)
            {
                int mSkillCount = mSkillList.Count;
                for (int mSkillIndex = 0; mSkillIndex < mSkillCount; mSkillIndex++)
                {
                    var skill = mSkillList[mSkillIndex];
                    if (skill.isEnable())
                    {
                        skill.onAnCharacterSpawn(pEvent);
                    }
                }
            }
        }

        public bool onAttack(AttackTactics pAttackTactics)
        {
            if (mSkillList != null)
            {
                int mSkillCount = mSkillList.Count;
                for (int mSkillIndex = 0; mSkillIndex < mSkillCount; mSkillIndex++)
                {
                    var skill = mSkillList[mSkillIndex];
                    if (skill.isEnable())
                    {
                        // Stops at the first enabled skill that handles the attack, so later
                        // skills do not see it.
                        if (skill.onAttack(pAttackTactics))
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        public void onCharacterGetHit(GameCharacterController pKiller)
        {
            if (mSkillList != null)
            {
                int mSkillCount = mSkillList.Count;
                for (int mSkillIndex = 0; mSkillIndex < mSkillCount; mSkillIndex++)
                {
                    var skill = mSkillList[mSkillIndex];
                    if (skill.isEnable())
                    {
                        skill.onCharacterGetHit(pKiller);
                    }
                }
            }
        }

        public void onReleaseDamage(AttackTactics pAttackTactics, bool pCrit, ref BigNumberAlpha pDamage)
        {
            if (mSkillList != null)
            {
                int mSkillCount = mSkillList.Count;
                for (int mSkillIndex = 0; mSkillIndex < mSkillCount; mSkillIndex++)
                {
                    var skill = mSkillList[mSkillIndex];
                    if (skill.isEnable())
                    {
                        // The damage is passed by ref through the enabled skills in equip order,
                        // so each one sees the value left by the ones before it.
                        skill.onReleaseDamage(pAttackTactics, pCrit, ref pDamage);
                    }
                }
            }
        }

        private void onSkillCastFinished()
        {
            if(mSkillList != null)
            {
                int mSkillCount = mSkillList.Count;
                for(int mSkillIndex = 0; mSkillIndex < mSkillCount; mSkillIndex++)
                {
                    var skill = mSkillList[mSkillIndex];
                    if (skill.isEnable())
                    {
                        skill.onSkillCastFinished();
                    }
                }
            }
        }
    }
}
