using System.IO;

namespace OptimizedSerialization
{
	/// <summary>
	/// An object that writes its own fields to a binary stream and reads them back in the same
	/// order. ReadBinary returns the object read, usually the object itself.
	/// </summary>
	public interface IOptzSerializable
	{
		IOptzSerializable ReadBinary(BinaryReader aInput, int aVersion);

		void WriteBinary(BinaryWriter aOutput);
	}
}
