// Stand-in for the OneSignal push SDK (static OneSignal API): no push service here, so no notification ever opens; the set-up is logged.
public static class OneSignal
{
	public delegate void NotificationOpened(OSNotificationOpenedResult aResult);

	public class UnityBuilder
	{
		public string appID;
		public string googleProjectNumber;
		public NotificationOpened notificationOpenedDelegate;

		public UnityBuilder HandleNotificationOpened(NotificationOpened aDelegate)
		{
			notificationOpenedDelegate = aDelegate;
			return this;
		}

		public void EndInit()
		{
			UnityEngine.Debug.Log("OneSignal: push set up for app " + appID + " (Google project " + googleProjectNumber + "), an opened notification goes to " + (notificationOpenedDelegate == null ? "nothing" : notificationOpenedDelegate.Method.Name));
		}
	}

	public static UnityBuilder StartInit(string aAppID, string aGoogleProjectNumber = null)
	{
		return new UnityBuilder { appID = aAppID, googleProjectNumber = aGoogleProjectNumber };
	}
}
