/*
 * Keeps a character's timed effects keyed by cast source and id. The first start creates the
 * matching subclass, and later starts reuse it so durations stack. Each update ticks every effect
 * and drops the inactive ones. getEffectValue sums the active powers for an id and adds the skill
 * controller's share.
 */
using System;
using System.Collections.Generic;

namespace IdleDefense
{
	public class DurationEffectManager
	{
		private GameCharacterController mCharacter;
		private List<KeyValuePair<object, DurationEffect>> mEffectList;

		public DurationEffectManager(GameCharacterController pCharacter)
		{
			mCharacter = pCharacter;
			mEffectList = new List<KeyValuePair<object, DurationEffect>>();
		}

		private DurationEffect getEffect(object pCastSource, int pId)
		{
			// Find first
			DurationEffect pEffect = null;
			// The source is compared by reference, so the same id from two casters yields two
			// separate effects whose values add up.
			for (int i = mEffectList.Count - 1; i >= 0; i--)
			{
				var item = mEffectList[i];
				pEffect = mEffectList[i].Value;
				if (item.Key == pCastSource && pEffect.getId() == pId)
				{
					return pEffect;
				}
			}

			// New
			pEffect = createEffect(pId);
			mEffectList.Add(new KeyValuePair<object, DurationEffect>(pCastSource, pEffect));
			return pEffect;
		}

		public float getEffectValue(int pId, bool pUseSkill = false)
		{
			float value = 0;
			int length = mEffectList.Count;
			for (int i = 0; i < length; i++)
			{
				var item = mEffectList[i];
				var pEffect = item.Value;
				if (pEffect.isActive() && pEffect.getId() == pId)
				{
					value += pEffect.getEffectValue();
				}
			}

			var skill = mCharacter.getSkillController();
			if (skill)
			{
				value += skill.getEffectValue(pId, pUseSkill);
			}

			return value;
		}

		public void onManagedUpdate(float pSecondsElapsed)
		{
			for (int i = mEffectList.Count - 1; i >= 0; i--)
			{
				// Guards the index in case an effect's update shrank the list, which would leave i
				// past the end.
				if (i >= mEffectList.Count)
				{
					continue;
				}
				var pEffect = mEffectList[i].Value;
				pEffect.onManagedUpdate(pSecondsElapsed);
				// Finished effects are removed here, so a later startEffect with the same source
				// and id creates a fresh instance.
				if (!pEffect.isActive())
				{
					mEffectList.RemoveAt(i);
				}

				if (mEffectList.Count <= 0)
				{
					break;
				}
			}
		}

		public void reset()
		{
			mEffectList.Clear();
		}

		public DurationEffect startEffect(object pCastSource, int pId, float pDuration, float pPower)
		{
			return getEffect(pCastSource, pId).startEffect(pDuration, pPower);
		}

		public void removeEffect(object pCastSource, int pId)
		{
			DurationEffect pEffect = null;
			// Walking backwards lets matching entries be removed without skipping the next one.
			for (int i = mEffectList.Count - 1; i >= 0; i--)
			{
				var item = mEffectList[i];
				pEffect = mEffectList[i].Value;
				if (item.Key == pCastSource && pEffect.getId() == pId)
				{
					mEffectList.Remove(item);
				}
			}
		}

		private DurationEffect createEffect(int pId)
		{
			switch (pId)
			{
				case DurationEffectGroup.TRANSFORM: return new EffectTransform(pId, mCharacter);
				case DurationEffectGroup.HP_GAIN_LOST: return new EffectHp(pId, 1, mCharacter);
				case DurationEffectGroup.MOVE_SPEED: return new EffectMove(pId, mCharacter);
			}

			// Ids without a dedicated subclass get a plain timed effect that only holds a power;
			// HP_GAIN_LOST gets a tick interval of 1.
			return new DurationEffect(pId);
		}
	}
}
