// Stand-in for the Fabric audio middleware's Fabric.EventListener: names the event that the Fabric component on its GameObject answers.
using UnityEngine;

namespace Fabric
{
	public class EventListener : MonoBehaviour
	{
		public string _eventName;
	}
}
