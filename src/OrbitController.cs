using UnityEngine;

/// <summary>
/// Spins its object about the local Y axis at a constant rate set by the orbital period.
/// </summary>
public class OrbitController : MonoBehaviour {

	Transform m_Transform;
	public float m_OrbitalPeriodSec = 5.0f;

	// Use this for initialization
	void Start () {

		// Caches the transform so Update does not fetch it every frame.
		m_Transform = transform;
	}
	
	// Update is called once per frame
	void Update () {
	
		// rotate J^ 
		// 360 deg per period sec
		float yRotation = 360.0f * Time.deltaTime/m_OrbitalPeriodSec;
		// Degrees per frame scale with deltaTime, so a full turn takes m_OrbitalPeriodSec at any
		// frame rate; with 5 s at 0.02 s per frame this is 1.44 degrees. A period of zero divides
		// by zero.
		m_Transform.Rotate (0, yRotation, 0);
	}
}
