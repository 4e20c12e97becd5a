/*
 * Pushes the rigidbody with WASD through relative forces scaled by strength and frame time, and
 * ignores input while the assigned cutscene is playing.
 */
using UnityEngine;

namespace JaltaVan
{
	public class BasicCharacterControls : MonoBehaviour {
		public float strength = 10;
		public USSequencer cutscene = null;

		void Update()
		{
			if(cutscene && cutscene.IsPlaying)
				return;

			var effectiveMagnitude = this.strength * Time.deltaTime;

			// W pushes along local negative X and S along positive X, while A and D act on local
			// Z.
			if(Input.GetKey(KeyCode.W))
				this.rigidbody.AddRelativeForce(-effectiveMagnitude, 0, 0);

			if(Input.GetKey(KeyCode.S))
				this.rigidbody.AddRelativeForce(effectiveMagnitude, 0, 0);

			if(Input.GetKey(KeyCode.A))
				this.rigidbody.AddRelativeForce(0, 0, -effectiveMagnitude);

			if(Input.GetKey(KeyCode.D))
				this.rigidbody.AddRelativeForce(0, 0, effectiveMagnitude);							
		}
	}
}
