// Stand-in for the OneSignal SDK's OSNotificationOpenedResult: what a tap on a push notification reports.
public class OSNotificationOpenedResult
{
}
