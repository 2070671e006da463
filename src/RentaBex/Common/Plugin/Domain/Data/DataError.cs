using System;

namespace RentaBex.Common.Plugin.Domain.Data
{
	/// <summary>
	/// An error answered by the account web service: the HTTP status and the service's own code
	/// and description.
	/// </summary>
	[Serializable]
	public class DataError
	{
		public int status;
		public string error_code = string.Empty;
		public string error_description = string.Empty;
	}
}
