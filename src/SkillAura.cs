using UnityEngine;
using ralderix;

namespace IdleDefense
{
    /// <summary>
    /// The glow under a character while it casts a skill: shown on appear, hidden on disappear or when the delay set by
    /// disappearDelay runs out, drawn just behind its character.
    /// </summary>
    public class SkillAura : MonoBehaviour
    {
        public ParticleSystem auraFx;

        private float mSecondsToDisappear;

        public void appear(SkillData pSkillData)
        {
            mSecondsToDisappear = 0;
            UIHelper.setVisible(this, true);
            auraFx.Play();
        }

        public void disappearDelay(float pSeconds)
        {
            mSecondsToDisappear = pSeconds;
        }

        public void disappear()
        {
            mSecondsToDisappear = 0;
            auraFx.Stop();
            UIHelper.setVisible(this, false);
        }

        public void onManagedUpdate(float pSecondsElapsed)
        {
            if (mSecondsToDisappear > 0)
            {
                mSecondsToDisappear -= pSecondsElapsed;
                if (mSecondsToDisappear <= 0)
                {
                    disappear();
                }
            }
        }

        public void sortZOrder(int pZOrder)
        {
            auraFx.GetComponent<Renderer>().sortingOrder = pZOrder - 1;
        }
    }
}
