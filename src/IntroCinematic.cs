/*
 * Plays the "play" animation of a Spine UI skeleton once from the start at normal speed. It calls
 * pOnComplete from the completion callback and also on any event whose name contains "end", and
 * calls pOnWait on events whose name contains "wait".
 */
using UnityEngine;
using Spine.Unity;
using Utilities.Common;
using Spine;

namespace IdleDefense {
	public class IntroCinematic : MonoBehaviour {
		public SkeletonGraphic introCinematic;

		public bool playMusic;
		
		public void playIntro(System.Action pOnComplete, System.Action pOnWait) {
			introCinematic.timeScale = 1;
			introCinematic.PlayFromStart("play", false, (e) =>{
				if(pOnComplete != null) {
					pOnComplete();
				}
			}, (a, b) =>{
				if(b.data.name.Contains("end")){
					if(pOnComplete != null) {
						pOnComplete();
					}
				}
				if(b.data.name.Contains("wait")) {
					if(pOnWait != null) {
						pOnWait();
					}
				}
			});
		}
		
	}
}
