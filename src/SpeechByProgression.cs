/*
 * Serializable data pairing a progression marker with a list of possible speech lines.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class SpeechByProgression
{
	[LoadFromResourcesFile ("ProgressionMarkers")]
	public string requiredProgressionMarker;
	public List<string> possibleLines = new List<string> ();
}
