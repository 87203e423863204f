/*
 * Shows an alert asking the player to allow ads; ContextMenu also lets it be run from the
 * Inspector for testing.
 */
using UnityEngine;

public class WebGlAdBlockWarning : MonoBehaviour
{
	[ContextMenu("Adblock Test")]
	private void AdblockDetectedHandler()
	{
		AlertPop.ShowAlert("isadblock", "AdBlock", "Ad blocking has been detected. Please allow ads to receive bonus coins and gems for watching short videos.", null, false, AlertType.NoScroll, 400);
	}
}
