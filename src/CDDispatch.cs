/// <summary>
/// Holds a dispatch id and its parameters; a null parameter array is stored as an empty one.
/// </summary>
public class CDDispatch
{
	public CDDispatchId m_DispatchID;
	public object[] m_Params;

	public CDDispatch(CDDispatchId aDispatchID, object[] aParams)
	{
		m_DispatchID = aDispatchID;
		m_Params = aParams ?? new object[0];
	}
}
