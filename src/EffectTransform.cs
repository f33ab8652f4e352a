/*
 * Timed effect whose only extra behavior is calling the character's transformAgain when its
 * duration finishes.
 */
namespace IdleDefense
{
	public class EffectTransform : DurationEffect
	{
		private GameCharacterController mCharacter;

		public EffectTransform(int pId, GameCharacterController pCharacter) : base(pId)
		{
			mCharacter = pCharacter;
		}

		override protected void onSkillFinished()
		{
			base.onSkillFinished();
			mCharacter.transformAgain();
		}
	}
}
