// Stand-in for the Reporter in-game log viewer: draws nothing here (the host prints the log).
using UnityEngine;

public class Reporter : MonoBehaviour
{
	public void OnGUIDraw()
	{
	}
}
