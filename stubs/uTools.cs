// Stand-in for the uTools tween library: the scale tween that the notice dialog plays.
using UnityEngine;

namespace uTools
{
	public enum PlayDirection { Reverse = -1, Forward = 1 }

	/// <summary>Tweens its transform's scale from "from" to "to" over duration seconds.</summary>
	public class uTweenScale : MonoBehaviour
	{
		public Vector3 from = Vector3.zero;
		public Vector3 to = Vector3.one;
		public float duration = 0.3f;
		float time = -1f;
		bool forward;

		public void Play(PlayDirection dir)
		{
			forward = dir == PlayDirection.Forward;
			time = 0f;
			transform.localScale = forward ? from : to;
		}

		void Update()
		{
			if (time < 0f) return;
			time += Time.deltaTime;
			transform.localScale = forward ? Vector3.Lerp(from, to, time / duration) : Vector3.Lerp(to, from, time / duration);
			if (time >= duration) time = -1f;
		}
	}
}
