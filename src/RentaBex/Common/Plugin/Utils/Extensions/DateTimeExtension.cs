using System;

namespace RentaBex.Common.Plugin.Utils.Extensions
{
	public static class DateTimeExtension
	{
		private static readonly DateTime s_UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

		/// <summary>
		/// The instance only picks the overload; the result is the time stamp (seconds since the
		/// Unix epoch) in local time.
		/// </summary>
		public static DateTime UnixTimeStampToDateTime(this DateTime aDateTime, long aUnixTimeStamp)
		{
			return s_UnixEpoch.AddSeconds(aUnixTimeStamp).ToLocalTime();
		}
	}
}
