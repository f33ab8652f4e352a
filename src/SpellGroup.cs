/*
 * Group of SpellData children filled from the spells resource. Its helpers push an artifact bonus
 * and a wave unlock check to every spell in index order.
 */
using ralderix;
namespace IdleDefense
{
	public class SpellGroup : DataGroup
    {
		public SpellGroup(int pId) : base(pId)
		{
			SpellParser.parser("Data/Spells", this);

		}

		public void setArtifactBonus(BuffData pBonus)
		{
			int size = this.size();
			for (int i =0; i < size; i++)
			{
                this.getDataByIndex<SpellData>(i).setArtifactBonus(pBonus);
			}

		}

		public void checkToCardUnlock(long pWave)
		{
			for (int i = 0; i < this.size(); i++)
			{
                this.getDataByIndex<SpellData>(i).checkToUnlock(pWave);
			}

		}
	}
}
