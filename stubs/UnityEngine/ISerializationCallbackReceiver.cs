// Stand-in for Unity's UnityEngine.ISerializationCallbackReceiver (engine not rebuilt): called around (de)serialization of an asset.
namespace UnityEngine
{
	public interface ISerializationCallbackReceiver
	{
		void OnBeforeSerialize();

		void OnAfterDeserialize();
	}
}
