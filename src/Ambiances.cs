/*
 * Enumerates the two ambiance kinds a scene can be in, village and coast.
 */
using UnityEngine;

public enum Ambiances
{
	Village,
	Coast
}
