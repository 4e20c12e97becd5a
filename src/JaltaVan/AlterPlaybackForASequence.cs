/*
 * During the first five seconds, lowers the assigned sequence's playback rate by one unit per
 * second.
 */
using UnityEngine;

namespace JaltaVan
{
	public class AlterPlaybackForASequence : MonoBehaviour {
		public USSequencer sequence = null;

		float runningTime = 0;
		void Update()
		{
			runningTime += Time.deltaTime;
			if(sequence && runningTime <= 5.0f)
			{
				sequence.PlaybackRate -= Time.deltaTime * 1.0f;
			}
		}
	}
}
