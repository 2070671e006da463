// Stand-in for Unity's UnityEngine.Renderer (engine not rebuilt): keeps its materials; nothing is drawn.
namespace UnityEngine
{
	public class Renderer : Component
	{
		private Material[] m_Materials = new Material[0];

		public Material[] sharedMaterials
		{
			get { return (Material[])m_Materials.Clone(); }
			set { m_Materials = (Material[])value.Clone(); }
		}

		public Material sharedMaterial
		{
			get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
			set
			{
				if (m_Materials.Length == 0)
				{
					m_Materials = new Material[1];
				}
				m_Materials[0] = value;
			}
		}

		public Material[] materials
		{
			get
			{
				for (int i = 0; i < m_Materials.Length; i++)
				{
					if (m_Materials[i] != null && !m_Materials[i].m_IsInstance)
					{
						// The copy keeps the shared material's name in this stub. Unity appends "
						// (Instance)" to it.
						m_Materials[i] = new Material(m_Materials[i]) { m_IsInstance = true };
					}
				}
				return (Material[])m_Materials.Clone();
			}
			set { sharedMaterials = value; }
		}

		public Material material
		{
			get
			{
				Material[] instances = materials;
				return instances.Length > 0 ? instances[0] : null;
			}
			set { sharedMaterial = value; }
		}
	}
}
