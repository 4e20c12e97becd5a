/*
 * In play mode, marks every current follower of the innovator as always skeptic and makes each one
 * unfollow.
 */
using UnityEngine;
using JaltaVan;
using System.Collections.Generic;

[USequencerEvent("Privodor/Everyone Unfollow")]
[USequencerEventHideDuration]
[USequencerFriendlyName("Everyone Unfollow")]
public class USEveryoneUnfollow : USEventBase 
{	
	public override void FireEvent()
	{
		if (!Application.isPlaying)
		{
			return;
		}

		// Iterates a copy because each unfollow may change the innovator's followers list.
		List<Villager> followers = new List<Villager>(GameManager.Instance.innovator.followers);

		foreach (Villager follower in followers)
		{
			follower.alwaysSkeptic = true;
			follower.UnfollowInnovator();
		}
	}

	public override void ProcessEvent(float deltaTime)
	{
		
	}
}
