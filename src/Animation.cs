/*
 * Destroys the whole GameObject it sits on when OnAnimationFinish is invoked.
 */
using UnityEngine;

public class Animation : MonoBehaviour {

	// アニメーション終了時のコールバック.
	private void OnAnimationFinish () {
		Destroy (gameObject);
	}
	
}
