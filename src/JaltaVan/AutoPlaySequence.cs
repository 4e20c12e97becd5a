/*
 * Plays the assigned sequence once, after delay seconds of summed frame time; Start logs an error
 * when no sequence is assigned, and then nothing plays.
 */
using UnityEngine;

namespace JaltaVan
{
	public class AutoPlaySequence : MonoBehaviour {
		public float delay = 1.0f;
		public USSequencer sequence = null;

		float currentTime = 0.0f;
		bool hasPlayed = false;

		void Start()
		{
			if(!sequence)
			{
				Debug.LogError("You have added an AutoPlaySequence, however you haven't assigned it a sequence", this.gameObject);
				return;
			}
		}

		void Update()
		{
			if(hasPlayed)
				return;

			currentTime += Time.deltaTime;

			if(currentTime >= delay && sequence)
			{
				sequence.Play();
				// This latch makes Play happen at most once per component.
				hasPlayed = true;
			}
		}
	}
}
