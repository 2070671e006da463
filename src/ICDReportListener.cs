public interface ICDReportListener
{
	/// <summary>
	/// Implemented by anything that must be told of each CDDispatch report.
	/// </summary>
	void OnReport(CDDispatch aDispatch);
}
