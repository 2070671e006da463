// Stand-in for the Android runtime-permission plugin (PermissionPlugin): not on Android here, so every permission is granted (0) and a rationale has no dialog to wait for.
using System;
using Newtonsoft.Json;

public static class PermissionPlugin
{
	public const int PERMISSION_GRANTED = 0;

	public class PermissionResult
	{
		public string permission;
		public int result;
	}

	public static int CheckSelfPermission(string aPermission)
	{
		return PERMISSION_GRANTED;
	}

	public static bool ShouldShowRequestPermissionRationale(string aPermission)
	{
		return false;
	}

	public static void ShowRationale(string aMessageKey, Action aOnClosed)
	{
		aOnClosed?.Invoke();
	}

	public static void RequestPermission(string aPermission, Action<string> aOnResult)
	{
		aOnResult?.Invoke(JsonConvert.SerializeObject(new PermissionResult { permission = aPermission, result = PERMISSION_GRANTED }));
	}

	public static PermissionResult ParseResult(string aJsonResult)
	{
		return JsonConvert.DeserializeObject<PermissionResult>(aJsonResult);
	}
}
