/*
 * Holds an integer id, default -1, also readable as a string.
 */
using UnityEngine;

public class SavegameUniqueId : MonoBehaviour {
	public int uniqueId = -1;
	[HideInInspector] public string stringId { get { return uniqueId.ToString(); } }	
}
