using UnityEngine;
using UnityEngine.UI;
using Utilities.Common;

namespace IdleDefense
{
	public class ProcessBarFX : MonoBehaviour
    {
	    [SerializeField]
        private Animator mAnimator;
	    [SerializeField]
        private Image mAnimatedObj;

		/// <summary>
		/// Actives the FX.
		/// </summary>
		/// <param name="pValue">Whether the FX is shown and animated.</param>
		public void activeFX(bool pValue) {
			mAnimator.enabled = pValue;
			mAnimatedObj.SetActive(pValue);
		}
    }
}
