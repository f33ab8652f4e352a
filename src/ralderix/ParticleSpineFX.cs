/*
 * Drives a particle effect and a Spine animation on one GameObject as a pair. The constructor
 * builds both wrappers. play, stop, autoDeactive and setSortingOrder forward to each wrapper only
 * when it reports available.
 */
using UnityEngine;
using System;

namespace ralderix
{
	[Serializable]
	public class ParticleSpineFX
	{
		public GameObject container;
		public CustomParticleFX particleFX;
		public CustomSpineAnimationFX spineFX;
		/// <summary>
		/// Lets initialize build the wrappers only once; since the constructor already calls it,
		/// later calls return early.
		/// </summary>
		bool mInitialized;
		public ParticleSpineFX(GameObject pObj)
		{
			container = pObj;
			initialize();
		}

		internal bool enabled
		{
			set{ container.SetActive(value); }
			// activeSelf reflects only this object's own flag, ignoring inactive parents.
			get{ return container.activeSelf; }
		}

		internal Transform transform{ get{ return container.transform; } }

		public void initialize()
		{
			if (mInitialized)
				return;
			
			mInitialized = true;
			particleFX = new CustomParticleFX (container);
			spineFX = new CustomSpineAnimationFX (container);
		}	
		public void play()
		{
			if (particleFX.available)
				particleFX.play ();
			if (spineFX.available)
				spineFX.play ();
		}

		public void stop()
		{
			if (particleFX.available)
				particleFX.stop ();
			if (spineFX.available)
				spineFX.stop ();
		}

		public void autoDeactive()
		{
			if (particleFX.available)
				particleFX.autoDeactive ();
			if (spineFX.available)
				spineFX.autoDeactive ();
		}

		internal void setSortingOrder(int pValue)
		{
			if (particleFX.available)
				particleFX.setSortingOrder(pValue);
			if (spineFX.available)
				spineFX.setSortingOrder(pValue);
		}
		internal ParticleSystem GetParticleSystem()
		{
			// Unlike the other forwarding methods, this skips the available check.
			return  particleFX.GetParticleSystem ();
		}
	}
}
