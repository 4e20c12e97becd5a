/*
 * Each frame copies followee's active state onto follower, or its opposite when invertStatus is
 * set, calling SetActive only when the two differ.
 */
using UnityEngine;

public class FollowEnabledStatus : MonoBehaviour
{
	public GameObject follower;
	public GameObject followee;
	public bool invertStatus = false;
	
	// Update is called once per frame
    void Update()
    {
		if ( invertStatus )
		{
	        if ( follower.activeInHierarchy == followee.activeInHierarchy )
			{
				follower.SetActive( !followee.activeInHierarchy );
			}
		}
		else if ( follower.activeInHierarchy != followee.activeInHierarchy )
		{
			follower.SetActive( followee.activeInHierarchy );
		}
    }
}
