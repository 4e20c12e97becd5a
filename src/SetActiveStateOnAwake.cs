/*
 * Forces its GameObject's active state to startActive when Awake runs.
 */
using UnityEngine;

public class SetActiveStateOnAwake : MonoBehaviour
{
	public bool startActive;

	private void Awake()
	{
		if (gameObject.activeSelf != startActive)
		{
			gameObject.SetActive(startActive);
		}
	}
}
