/*
 * Collects the potato trees and single potatoes under a target clump when the component starts,
 * including inactive children. When the event fires in play mode, it makes each of them wither.
 */
using UnityEngine;
using JaltaVan;
using System.Collections.Generic;

[USequencerEventHideDuration]
[USequencerFriendlyName("Kill potato clump")]
[USequencerEvent("Privodor/Kill potato clump")]
public class USKillPotatoClump : USEventBase 
{
	public GameObject targetClump;
	List<PotatoTree> trees = new List<PotatoTree>();
	List<SingleWaste> potatoes = new List<SingleWaste>();

	/// <summary>
	/// The lists reflect the clump's children at start; objects added later are not included, and
	/// with no clump both lists stay empty so firing does nothing.
	/// </summary>
	void Start()
	{
		if (targetClump != null)
	    {
			PotatoTree[] allPotatoTrees = targetClump.GetComponentsInChildren<PotatoTree>(true);
			for (int i = 0; i < allPotatoTrees.Length; i++)
			{
				trees.Add(allPotatoTrees[i]);
			}

			SingleWaste[] allPotatos = targetClump.GetComponentsInChildren<SingleWaste>(true);
			for (int i = 0; i < allPotatos.Length; i++)
			{
				potatoes.Add(allPotatos[i]);
			}
	    }
    }
	public override void FireEvent()
	{
		if (!Application.isPlaying)
		{
			return;
		}

		for (int i = 0; i < trees.Count; i++)
		{
			trees[i].Wither();
		}
		for (int i = 0; i < potatoes.Count; i++)
		{
			// Potatoes are null-checked because a destroyed object compares equal to null in
			// Unity; trees are not checked.
			if (potatoes[i] != null)
			{
				potatoes[i].Wither();
			}
		}
	}

	public override void ProcessEvent(float runningTime)
	{
		
	}
}
