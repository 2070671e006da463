using UnityEngine;

namespace com.garrarel.coltexpress
{
	/// <summary>
	/// Pause menu panel describing the current game (mode, variants, options).
	/// </summary>
	public class PauseGameDetails : MonoBehaviour
	{
		public void Populate()
		{
			throw new System.NotImplementedException();
		}
	}
}
