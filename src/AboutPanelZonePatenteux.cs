/*
 * Separate About page class, so MainMenuManager registers and finds it by type.
 */
using UnityEngine;

public class AboutPanelZonePatenteux : AboutPanel
{
	
}
