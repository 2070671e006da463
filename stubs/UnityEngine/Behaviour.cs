// Stand-in for Unity's UnityEngine.Behaviour (engine not rebuilt): a component that can be enabled or disabled (a script gets OnEnable/OnDisable).
namespace UnityEngine
{
	public class Behaviour : Component
	{
		[SerializeField]
		internal bool m_Enabled = true;

		public bool enabled
		{
			get { return m_Enabled; }
			set
			{
				if (m_Enabled == value)
				{
					return;
				}
				MonoBehaviour script = this as MonoBehaviour;
				bool live = script != null && !m_Destroyed && gameObject != null && !gameObject.m_IsAsset && gameObject.activeInHierarchy;
				if (live && !value)
				{
					EngineLoop.Disable(script);
				}
				m_Enabled = value;
				if (live && value)
				{
					EngineLoop.Enable(script);
				}
			}
		}

		// Advances an animation on the virtual clock (Animation, Animator).
		internal virtual void Animate(float aDelta)
		{
		}

		public bool isActiveAndEnabled
		{
			get { return m_Enabled && gameObject != null && !gameObject.m_IsAsset && gameObject.activeInHierarchy; }
		}
	}
}
