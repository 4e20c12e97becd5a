/*
 * Minable pile of one carryable type whose wasteCount RemoveWaste lowers. CanBeMined gates both
 * tapping and the player trigger on the allowed carryable type, a storage area that is not full,
 * and remaining waste. When the count reaches zero, stuck villagers are told and an optional
 * sequence plays. An optional tutorial tap indicator made in Start is shown each frame only while
 * mining is possible. Save and Load keep the count, and a pile loaded empty is hidden.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;
using System.IO;

public class WastePile : MonoBehaviour
{
	public CarryableType							carryableType = CarryableType.Peels;
	public int										wasteCount = 10;
	private bool									canBeMined = true;	// Changed instead of deleting it, so savegames will work without breaking continuity

	public JaltaVan.USSequencer					sequenceToPlayOnEmpty;
	public GameObject								singleBitPrefab;

	[HideInInspector]
	public List<Villager>							villagersStuck = new List<Villager>();

	public bool										showTutorialHand;
	private GameObject								tapIndicator;

	private void Start()
	{
		if( showTutorialHand )
		{
			tapIndicator = NGUITools.AddChild( MainMenuManager.instance.speechBubblesParent.gameObject, GameManager.Instance.tapIndicatorPrefab );
			TapIndicator indicator = tapIndicator.GetComponent<TapIndicator>();
			indicator.currentOwner = transform;
			tapIndicator.SetActive(false);
		}
	}

	public bool CanBeMined()
	{
		// The storage area null test comes before Isfull so a missing storage area returns false
		// instead of being dereferenced.
		return canBeMined && GameManager.Instance.currentAllowedCarryable == carryableType
			&& GameManager.Instance.storageArea != null
			&& !GameManager.Instance.storageArea.Isfull()
			&& wasteCount > 0;
	}

	public void RemoveWaste( int in_value )
	{
		wasteCount -= in_value;
		// Testing for <= 0 means an overshoot such as 3 - 5 = -2 still counts as empty.
		if( wasteCount <= 0 )
		{
			if( showTutorialHand && tapIndicator != null )
			{
				tapIndicator.SetActive(false);
			}

			for( int i=0; i<villagersStuck.Count; ++i )
			{
				villagersStuck[i].OnPileCleanupDone();
			}

			if( sequenceToPlayOnEmpty != null )
			{
				sequenceToPlayOnEmpty.Play();
			}
		}
	}

	private void OnColliderTap()
	{
		if( wasteCount > 0 && CanBeMined() )
		{
			GameManager.Instance.innovator.OnWastePileTouch( this );
		}
	}

	public void OnTriggerEnter( Collider in_other )
	{
		// Only objects tagged Player react; the Innovator is looked up on the collider's parents
		// and is given this pile's collider.
		if( in_other.tag == "Player" && CanBeMined() )
		{
			Innovator innovator = in_other.GetComponentInParent<Innovator>();
			innovator.CheckForWasteTrigger( collider, true );
		}
	}

	public void DestroyPile()
	{
		// Clearing canBeMined makes CanBeMined false from now on, so the hidden pile can no longer
		// be tapped or triggered.
		canBeMined = false;

		// Hide instead of delete to keep the list indices in sync
		gameObject.SetActive(false);

		if( showTutorialHand && tapIndicator != null )
		{
			tapIndicator.SetActive(false);
		}
	}

	public void Save( StringBuilder in_stringBuilder )
	{
		in_stringBuilder.AppendLine( GetComponent<SavegameUniqueId>().stringId );
		in_stringBuilder.AppendLine( wasteCount.ToString() );
	}

	public void Load( StringReader in_reader )
	{
		// int.Parse throws if the line is not an integer.
		wasteCount = int.Parse( in_reader.ReadLine() );
		if( wasteCount <= 0 )
		{
			// A pile loaded empty releases stuck villagers and is hidden, but
			// sequenceToPlayOnEmpty is not played again.
			for( int i=0; i<villagersStuck.Count; ++i )
			{
				villagersStuck[i].OnPileCleanupDone();
			}

			DestroyPile();
		}
	}

	private void Update()
	{
		if( showTutorialHand && tapIndicator != null )
		{
			// Re-evaluated every frame, so the hand appears and disappears as the allowed
			// carryable type or storage fill changes.
			tapIndicator.SetActive(CanBeMined());
		}
	}
}
