using System.Collections.Generic;
using UnityEngine;
using ralderix;
using IdleDefense.UpgradeUI;

namespace IdleDefense
{
    /// <summary>
    /// Active: three blows on the nearest opponent within the skill range, power % damage each.
    /// </summary>
    public class A1ComboAtkSkillBehavior : BaseSkillBehavior
    {
        private const int BLOWS = 3;

        protected override bool hasTarget()
        {
            return findNearestTarget(false) != null;
        }

        protected override void onSkillCast()
        {
            GameCharacterController target = findNearestTarget(false);
            BigNumberAlpha damage = calcSkillDamage(getSkillPower());
            for (int i = 0; i < BLOWS && target != null; i++)
            {
                hit(target, damage, false);
            }
        }
    }

    /// <summary>
    /// Passive: by the effect chance an attack summons a rabbit (more with A1MoreRabbit) that fights on the hero's side
    /// for the duration with power % of the hero's hp and damage.
    /// </summary>
    public class A1SummonRabbitSkillBehavior : SkillBehavior
    {
        private A1Rabbit mRabbitPrefab;
        private List<GameCharacterController> mRabbits = new List<GameCharacterController>();
        private List<float> mRabbitSecondsRemain = new List<float>();

        public A1SummonRabbitSkillBehavior setInfo(A1Rabbit pRabbitPrefab)
        {
            mRabbitPrefab = pRabbitPrefab;
            return this;
        }

        public override bool onAttack(AttackTactics pAttackTactics)
        {
            if (checkChance())
            {
                A1MoreRabbitSkillBehavior more = getCharacter().getSkillController().getSkill<A1MoreRabbitSkillBehavior>();
                int count = 1 + (more != null && more.isEnable() ? more.getExtraRabbits() : 0);
                for (int i = 0; i < count; i++)
                {
                    summon();
                }
            }
            return false;
        }

        private void summon()
        {
            GameCharacterController owner = getCharacter();
            GameManager gameManager = owner.getGameManager();
            GameCharacterController rabbit = gameManager.getPoolsManager().obtainCharacter(mRabbitPrefab.GetComponent<GameCharacterInfo>(), owner.getCharacterType());
            float power = getSkillPower();
            rabbit.setData(owner.getData(), true, false);
            rabbit.getHealthController().resetData(LogicGeneral.calcPercentage(owner.getData().getHp(), power), null);
            // A damage bonus b scales damage to 1 + b / 100 when positive and to 1 / (1 - b / 100) when negative.
            startEffect(rabbit, EffectConst.DAMAGE_BONUS, -1, power >= 100 ? power - 100 : 100 - 10000f / power);
            rabbit.setLane(owner.getLane());
            rabbit.transform.position = owner.transform.position + new Vector3(owner.isFaceToLeft() ? -1f : 1f, 0, 0);
            rabbit.setStandingPosition(gameManager.createStandingPosition(owner.getData(), owner.getLane())).startGame();
            RGame.raiseEvent(new GameCharacterSpawn(rabbit));
            mRabbits.Add(rabbit);
            mRabbitSecondsRemain.Add(getSkillDuration());
        }

        /// <summary>
        /// Rabbits run off when their time is up; one that fell or was taken back by the battle is forgotten.
        /// </summary>
        public override void onManagedUpdate(float pSecondsElapsed)
        {
            for (int i = mRabbits.Count - 1; i >= 0; i--)
            {
                mRabbitSecondsRemain[i] -= pSecondsElapsed;
                bool onField = mRabbits[i].gameObject.activeSelf;
                if (!onField || mRabbitSecondsRemain[i] <= 0)
                {
                    if (onField)
                    {
                        mRabbits[i].freeCharacter();
                    }
                    mRabbits.RemoveAt(i);
                    mRabbitSecondsRemain.RemoveAt(i);
                }
            }
        }

        public override void onAnCharacterDeath(GameCharacterDeath pEvent)
        {
            int index = mRabbits.IndexOf(pEvent.character);
            if (index >= 0)
            {
                mRabbits.RemoveAt(index);
                mRabbitSecondsRemain.RemoveAt(index);
            }
        }
    }

    /// <summary>
    /// Passive: by the effect chance a summon brings power more rabbits.
    /// </summary>
    public class A1MoreRabbitSkillBehavior : SkillBehavior
    {
        public int getExtraRabbits()
        {
            return checkChance() ? (int)getSkillData().getPower() : 0;
        }
    }
}
