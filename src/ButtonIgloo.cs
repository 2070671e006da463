using UnityEngine.UI;

/// <summary>
/// The maker's button (DorreZo.UI); it behaves as the engine's Button.
/// </summary>
public class ButtonIgloo : Button
{
}
