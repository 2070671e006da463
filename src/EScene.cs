/// <summary>
/// Scenes the game uses: the empty scene, the empty menu scene and gameplay.
/// </summary>
public enum EScene
{
	EmptyScene = 0,
	EmptySceneMenu,
	Gameplay
}
