/*
 * Plays sound effects from Resources/Sound through a single AudioManager that Instance creates on
 * first use and keeps across scene loads; Awake gives it the AudioSource that PlaySe uses.
 */
using UnityEngine;

/// <summary>
/// 効果音を鳴らす.
/// </summary>
public class AudioManager : MonoBehaviour {

	private static AudioManager _instance;

	public static AudioManager Instance {
		get {
			if (_instance == null) {
				_instance = new GameObject ("AudioManager").AddComponent<AudioManager> ();
				DontDestroyOnLoad (_instance.gameObject);
			}
			return _instance;
		}
	}

	private AudioSource audioSource;

	void Awake () {
		audioSource = gameObject.AddComponent<AudioSource> ();
	}

	/// <summary>
	/// Resources/Sound/ の効果音を鳴らす.
	/// </summary>
	public void PlaySe (string se, float pitch, float volume) {
		// The pitch stays on the shared source, so later effects play at it until PlaySe sets
		// another.
		audioSource.pitch = pitch;
		audioSource.PlayOneShot (Resources.Load<AudioClip> ("Sound/" + se), volume);
	}
}
