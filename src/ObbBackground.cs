using UnityEngine;

public class ObbBackground : MonoBehaviour {

    public Texture2D m_Background;	// Texture2D to use as a background


	// Use this for initialization
	void Start () 	{
        // Disables OnGUI when no texture is set, since drawing would have nothing to draw.
        this.enabled = m_Background != null;
	}

    void OnGUI()
    {
        GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), m_Background);
    }
}
