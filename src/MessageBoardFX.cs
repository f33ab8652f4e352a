/*
 * Pops mTarget in on each enable: its scale starts at zero and follows mCurve over mCurveTime
 * seconds, ignoring Time.timeScale.
 */
using UnityEngine;

namespace IdleDefense
{
	public class MessageBoardFX : MonoBehaviour
	{
		[SerializeField]
		float mCurveTime;
		[SerializeField]
		AnimationCurve mCurve;
	    [SerializeField]
	    private Transform mTarget;

		void OnEnable ()
		{
			mTarget.localScale = Vector3.zero;
			LeanTween.value (0, 1, mCurveTime).setIgnoreTimeScale (true).setOnUpdate (val => {
				float progress = mCurve.Evaluate (val);
				mTarget.localScale = Vector3.one * progress;
			});
		}
	}
}
