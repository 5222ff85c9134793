using UnityEngine;

/// <summary>
/// BGM の ON/OFF.
/// </summary>
public class BgmManager : MonoBehaviour {

	private string bgmSaveKey = "bgmAvailable";

	/// <summary>
	/// BGM と効果音が有効か. 初期値は有効.
	/// </summary>
	public bool IsBgmAbailable () {
		return PlayerPrefs.GetInt (bgmSaveKey, 1) == 1;
	}
}
