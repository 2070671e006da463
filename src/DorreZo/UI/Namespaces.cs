// DorreZo.UI is imported by the game, which takes nothing from it: the widgets of that assembly
// (ButtonIgloo, ImageIgloo, ToggleIgloo) are in the global namespace.
namespace DorreZo.UI { }
