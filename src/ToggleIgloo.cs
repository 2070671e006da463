using UnityEngine.UI;

/// <summary>
/// The maker's toggle (DorreZo.UI); it behaves as the engine's Toggle.
/// </summary>
public class ToggleIgloo : Toggle
{
}
