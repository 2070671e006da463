using UnityEngine;

namespace com.garrarel.coltexpress
{
	/// <summary>
	/// Pause menu panel explaining the mechanics of the current story chapter.
	/// </summary>
	public class PauseMechanics : MonoBehaviour
	{
	}
}
