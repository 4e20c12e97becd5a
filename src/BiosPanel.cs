/*
 * Credits-style page class, registered apart from CreditsPanel and rebuilt on language change.
 */
using UnityEngine;

public class BiosPanel : CreditsPanel
{
	
}
