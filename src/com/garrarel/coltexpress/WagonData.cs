using System;
using System.Collections.Generic;
using System.IO;
using OptimizedSerialization;

namespace com.garrarel.coltexpress
{
	/// <summary>
	/// The saved state of one wagon: the template it was built from and the loot lying in it.
	/// </summary>
	[Serializable]
	public class WagonData : IOptzSerializable
	{
		public string TemplateID;
		public List<LootData> Loots = new List<LootData>();

		#region IOptzSerializable

		public IOptzSerializable ReadBinary(BinaryReader aInput, int aVersion)
		{
			OptzSerializer<string>.Read(aInput, out TemplateID);
			OptzSerializerClass<List<LootData>, LootData>.Read(aInput, ref Loots);
			return this;
		}

		public void WriteBinary(BinaryWriter aOutput)
		{
			OptzSerializer<string>.Write(aOutput, TemplateID);
			OptzSerializerClass<List<LootData>, LootData>.Write(aOutput, Loots);
		}

		public int CurVersion
		{
			get { return 1; }
		}

		#endregion
	}
}
