/*
 * Empty virtual hooks for components to initialize, align, or align with a callback.
 */
using UnityEngine;
using System;

public class MyAlignment : MonoBehaviour{
	public virtual void Initialize(){
			
	}

	public virtual void Align(){
		
	}

	public virtual void AlignByTweener(Action onFinish){

	}
}
