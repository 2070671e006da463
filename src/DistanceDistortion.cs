using UnityEngine;

/// <summary>
/// UnityStandardAssets.ImageEffects are in a seperate from the normal assembly-CSharp
/// Therefore we are unable to use the effect directly from BelmeZa.dll
/// Instead we have to extend the classes inside our assembly-CSharp
/// </summary>
[ExecuteInEditMode]
public class DistanceDistortion : UnityStandardAssets.ImageEffects.ImageEffectBase
{
	public Texture texture;
	private RenderTexture rt;

	/// <summary>
	/// These ranges only limit the inspector sliders; values set from code reach the shader
	/// unclamped.
	/// </summary>
	[Range(0.0f, 5.0f)]
	public float fade = 0.1f;
	
	//Strength of the distortiion
	[Range(0.0f, 0.2f)]
	public float intensity = 0.1f;
	
	[Range(0.0f, 50)]
	public float distance = 1f;
	
	[Range(0.5f, 5.0f)]
	public float speed = 1.0f;

	// Use this for initialization
	void Start () {
		// Ask the camera to calculate the full-screen pixel-perfect depth texture
		GetComponent<Camera>().depthTextureMode = DepthTextureMode.Depth;
	}
	
	/// <summary>
	/// Values are pushed every frame, so inspector edits show at once, also in edit mode. The names
	/// must match the shader's properties.
	/// </summary>
	void OnRenderImage(RenderTexture source, RenderTexture destination){
		//Set the properties of the material/shader
		material.SetFloat("_Intensity", intensity);
		material.SetFloat("_Distance", distance);
		material.SetFloat("_Fade", fade);
		material.SetFloat("_Speed", speed);
		
		//Execute the shader
		Graphics.Blit(source, destination, material);
	}
}
