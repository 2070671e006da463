/*
 * Starts the OneSignal push-notification SDK on Start and registers a callback for opened
 * notifications.
 */
using UnityEngine;

public class OneSignalManager : MonoBehaviour {

	void Start () {
        OneSignal.StartInit("YOUR_ONESIGNAL_APP_ID","YOUR_GOOGLE_PROJECT_NUMBER")
        .HandleNotificationOpened(HandleNotificationOpened)
        .EndInit();
	}
	
	private static void HandleNotificationOpened(OSNotificationOpenedResult result)
	{
	}
}
