/// <summary>
/// Objective marker kinds: None, or the volley gun's marker.
/// </summary>
public enum EObjectiveMarkerType
{
	None = 0,
	VolleyGun
}
