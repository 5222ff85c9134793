// Stand-in for the CameraFade library script: fades a full-screen overlay colour frame by frame. No renderer
// here, so the overlay is not drawn: its colour is kept in overlayColor.
using UnityEngine;

public class CameraFade : MonoBehaviour
{
	public Color overlayColor = Color.clear;
	Color from, to;
	float duration, time;

	public void StartFade(Color newScreenOverlayColor, float fadeDuration)
	{
		from = overlayColor;
		to = newScreenOverlayColor;
		duration = fadeDuration;
		time = 0f;
	}

	void Update()
	{
		if (duration <= 0f) return;
		time += Time.deltaTime;
		overlayColor = Color.Lerp(from, to, time / duration);
		if (time >= duration) duration = 0f;
	}
}
