using UnityEngine;

namespace com.garrarel.coltexpress
{
	/// <summary>
	/// Pause menu panel listing the story objectives.
	/// </summary>
	public class PauseObjective : MonoBehaviour
	{
		public void Populate()
		{
			throw new System.NotImplementedException();
		}
	}
}
