/*
 * A saved set of buff attributes held as two parallel lists, one of ids and one of float values,
 * matched by position. setAttribute appends an id the first time it is seen and then writes the
 * value at that id's index. getAttribute sums the values of several ids. addAllAttributes and
 * copyAllAttributes merge another BuffData into this one, by adding values or by overwriting them
 * with a scale.
 */
using ralderix;
using System.Collections.Generic;
using System;
using UnityEngine.UI;

namespace IdleDefense
{
    public class BuffData : DataGroup
    {
        private const int ID_ATT_ID = 0;
        private const int ID_ATT_VALUE = 1;

        /// <summary>
        /// One static instance that every caller shares.
        /// </summary>
        public static BuffData ZERO = new BuffData(0);

        public const int ID_BASE_DAMAGE = ID.BUFF_UNIT_DMG;
        public const int ID_BASE_GOLD = ID.BUFF_BOUNTY;
        public const int ID_BASE_DENFENCE = ID.BUFF_UNIT_HP;
        public const int ID_ATK_CRIT = ID.BUFF_CRIT_DMG;
        public const int ID_ALLIESD_LOOT = ID.BUFF_ITEM_DROP_RATE;
        // Melee damage; the ranged damage id is this plus 2.
        public const int ID_SPEICAL_ATK_ATK_MELEE = ID.BUFF_MELEE_DMG;
        public const int ATT_DMG_ALL = ID.BUFF_UNIT_DMG;
        public const int ATT_DMG_MELEE = ID.BUFF_MELEE_DMG;
        public const int ATT_DMG_RANGE = ID.BUFF_RANGED_DMG;
        public const int ATT_CRITICAL_DMG = ID.BUFF_CRIT_DMG;
        public const int ATT_ATTACK_SPEED = ID.BUFF_ATTACK_SPEED;
        public const int ATT_ATTACK_SPEED_MELEE = ID.BUFF_MELEE_ATK_SPEED;
        public const int ATT_ATTACK_SPEED_RANGE = ID.BUFF_RANGED_ATK_SPEED;
        public const int ATT_GOLD_PICK_UP = ID.BUFF_GOLD_PICK_UP;
        public const int ATT_HP_GROUP_ENEMY = ID.BUFF_REDUCE_ENEMY_HP;
        public const int ATT_MORE_TIME_ENEMY = ID.BUFF_REDUCE_BOSS_HP;
        // Enemy-side buffs that ID.cs has no number for take the next free ones.
        public const int ATT_GROUP_SPEED_ENEMY = ID.BUFF_MILESTONE_BONUS + 1;
        public const int ATT_GROUP_KNOCK_MELEE_ENEMY = ID.BUFF_MILESTONE_BONUS + 2;
        public const int ATT_GROUP_KNOCK_RANGE_ENEMY = ID.BUFF_MILESTONE_BONUS + 3;

        /// <summary>
        /// Index i of the id list pairs with index i of the value list. setAttribute is the only
        /// method that adds ids, and resetAllAtt clears both lists together.
        /// </summary>
        private IntArrayString mAttributesId;
        private FloatArrayString mAttributesValue;

        public BuffData(int pId) : base(pId)
        {
            mAttributesId = addData(IntArrayString.create(ID_ATT_ID));
            mAttributesValue = addData(FloatArrayString.create(ID_ATT_VALUE));
        }

        /// <summary>
        /// Adds the values of all the given ids, so asking for melee damage and all-unit damage
        /// together returns their total.
        /// </summary>
        public float getAttribute(params int[] pIds)
        {
            var retVal = 0f;
            for (int i = 0; i < pIds.Length; i++)
            {
                retVal += mAttributesValue.getValueAt(mAttributesId.getIndexOf(pIds[i]));
            }
            return retVal;
        }

        public BuffData setAttribute(int pId, float pValue)
        {
            if (!hasAtt(pId))
            {
                mAttributesId.addValue(pId);
            }

            int index = mAttributesId.getIndexOf(pId);

            mAttributesValue.setValueAt(index, pValue);
            return this;
        }

        /// <summary>
        /// Adds to the stored value, so 0.2 stored plus 0.1 gives 0.3.
        /// </summary>
        private BuffData addAttribute(int pId, float pValueAdd)
        {
            return setAttribute(pId, getAttribute(pId) + pValueAdd);
        }

        public List<int> getAttIdList()
        {
            return mAttributesId.listValues();
        }

        public List<float> getAttValueList()
        {
            return mAttributesValue.listValues();
        }

        /// <summary>
        /// Counts only values above zero, so entries that are zero or negative are left out.
        /// </summary>
        public int getTotalBuffEffect()
        {
            var retVal = 0;
            var attList = mAttributesValue.listValues();
            for (int i = attList.Count, j = 0; j < i; j++)
            {
                var item = attList[j];
                if (item > 0)
                {
                    retVal++;
                }
            }
            return retVal;
        }

        public bool hasBuffEffect()
        {
            var attList = mAttributesValue.listValues();
            for (int i = attList.Count, j = 0; j < i; j++)
            {
                var item = attList[j];
                if (item > 0)
                {
                    return true;
                }
            }
            return false;
        }

        public void resetAllAtt()
        {
            mAttributesId.clearValue();
            mAttributesValue.clearValue();
        }

        public bool hasAtt(int pId)
        {
            return mAttributesId.getIndexOf(pId) >= 0;
        }

        /// <summary>
        /// Adds each of pData's values onto this one and creates any id missing here.
        /// </summary>
        public void addAllAttributes(BuffData pData)
        {
            List<int> idList = pData.getAttIdList();
            for (int i = idList.Count, j = 0; j < i; j++)
            {
                var item = idList[j];
                addAttribute(item, pData.getAttribute(item));
            }
        }

        /// <summary>
        /// Only the thirteen listed ids return false, and any other id, including unknown ones,
        /// returns true.
        /// </summary>
        public static bool isIncrease(int pId)
        {
            switch (pId)
            {
                case 37:
                case 38:
                case 39:
                case 40:
                case 41:
                case 42:
                case 43:
                case 5:
                case 7:
                case 9:
                case 16:
                case 18:
                case 23:

                    return false;
                default:
                    return true;
            }
        }

        /// <summary>
        /// Overwrites this value with the other one times (1 + scale). A value of 10 with scale 0.5
        /// gives 15, and the default scale copies the value unchanged.
        /// </summary>
        public void copyAttribulte(int pId, BuffData pOther, float pSCale = 0f)
        {
            var val = pOther.getAttribute(pId);

            setAttribute(pId, val * (1 + pSCale));
        }

        /// <summary>
        /// Ids that exist only in this instance keep their values.
        /// </summary>
        public void copyAllAttributes(BuffData pData, float pScale)
        {
            List<int> idList = pData.getAttIdList();
            for (int i = idList.Count, j = 0; j < i; j++)
            {
                var item = idList[j];
                copyAttribulte(item, pData, pScale);
            }
        }

        public void printInfo()
        {
        }
    }
}
