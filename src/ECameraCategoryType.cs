/// <summary>
/// Camera categories that CameraUtils registers by; only Gameplay is declared.
/// </summary>
public enum ECameraCategoryType
{
	Gameplay = 0
}
