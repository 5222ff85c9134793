/*
 * Holds the app's state, starting at PLAYING, asks ServerNotice on Start to check the notice and
 * logs the result, and ShowNewDialog activates the new-pet dialog object.
 */
using UnityEngine;

/// <summary>
/// アプリ全体の状態.
/// </summary>
public class AppManager : MonoBehaviour {

	public enum STATE {
		PLAYING,
		CANT_UPDATE_WAITING,
		DIE,
		RESET,
		WATER_CHANGE_END,
	}

	[HideInInspector]
	public STATE state = STATE.PLAYING;

	// 新しいペットのダイアログ.
	public GameObject newDialog;

	void Start () {
		// 起動時にサーバからの告知を確認する.
		ServerNotice.Instance.CheckServerNotice ((bool result) => {
			Debug.Log ("CheckServerNotice:" + result);
		});
	}

	public void ShowNewDialog () {
		newDialog.SetActive (true);
	}
}
