using System.Collections.Generic;
using ralderix;

namespace IdleDefense
{
    /// <summary>
    /// A group of units (CharacterData) in data-file order, with their skills and the artifact
    /// buff of their side.
    /// </summary>
    public class UnitGroup : DataGroup
    {
        public UnitGroup(int pId) : base(pId)
        {
        }

        public int getTotalUnit()
        {
            return size();
        }

        public CharacterData getUnitByIndex(int pIndex)
        {
            return getDataByIndex<CharacterData>(pIndex);
        }

        /// <summary>
        /// Null when the group has no unit with this id.
        /// </summary>
        public CharacterData getUnitById(int pId)
        {
            return getDataById<CharacterData>(pId);
        }

        /// <summary>
        /// Adds pData at position pIndex of the group.
        /// </summary>
        public virtual T insertData<T>(int pIndex, T pData) where T : FunData
        {
            T result = addData(pData);
            List<FunData> datas = getChildDatas();
            datas.RemoveAt(datas.Count - 1);
            datas.Insert(pIndex, result);
            return result;
        }

        public void refreshAttributes()
        {
            for (int i = 0; i < getTotalUnit(); i++)
            {
                getUnitByIndex(i).refreshAttributes();
            }
        }

        public void setArtifactBonus(BuffData pBonus)
        {
            for (int i = 0; i < getTotalUnit(); i++)
            {
                getUnitByIndex(i).setArtifactBonus(pBonus);
            }
        }

        /// <summary>
        /// Gives every unit its skill, found by the unit's skill id.
        /// </summary>
        public void setSkills(SkillGroup pSkillGroup)
        {
            for (int i = 0; i < getTotalUnit(); i++)
            {
                CharacterData data = getUnitByIndex(i);
                data.setSkillData(getCharSkill(data, pSkillGroup));
            }
        }

        protected virtual HeroSkill getCharSkill(CharacterData pCharData, SkillGroup pSkillGroup)
        {
            return pCharData.isHero() ? pSkillGroup.getAlliesSkillById(pCharData.getSkillId()) : pSkillGroup.getEnemySkillById(pCharData.getSkillId());
        }
    }
}
