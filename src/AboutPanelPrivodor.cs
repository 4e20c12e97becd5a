/*
 * About page class whose presence as predecessor hides the back arrow in credits mode.
 */
using UnityEngine;

public class AboutPanelPrivodor : AboutPanel
{
	
}
