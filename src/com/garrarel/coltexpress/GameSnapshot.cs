/*
 * Bundles what is needed to restore a match into one serializable object: player data, train
 * wagons, played cards, character positions, the GameData counters, the game seed and replay data.
 * ReadBinary and WriteBinary walk the fields in the same stream order. That order differs from the
 * declaration order, so the two methods must change together.
 */
using System.Collections.Generic;
using System.Linq;
using OptimizedSerialization;
using System.IO;

namespace com.garrarel.coltexpress
{
	public class GameSnapshot : IOptzSerializable
	{
		public List<PlayerData> PlayersData;
		public List<WagonData> Train;
		public CommonDeck PlayedCards;
		public Dictionary<ECharacter, CharacterPosition> CharactersPosition;
		public GameData GameData;
		public int GameSeed;
		public ReplayData ReplayData;
		
		/// <param name="aInput">The data will be read from the stream</param>
		/// <param name="aVersion">The version of data to read.</param>
		public IOptzSerializable ReadBinary(BinaryReader aInput, int aVersion)
		{
			OptzSerializerClass<List<PlayerData>, PlayerData>.Read(aInput, ref PlayersData); 
			OptzSerializerClass<CommonDeck>.Read(aInput, out PlayedCards);
			SerializationUtil.ReadEnumDictionary(aInput, out CharactersPosition);
			OptzSerializerClass<List<WagonData>, WagonData>.Read(aInput, ref Train);
			OptzSerializerClass<GameData>.Read(aInput, out GameData);
			OptzSerializer<int>.Read(aInput, out GameSeed);
			// ReplayData goes through the ClassSafe helpers, unlike the other class fields.
			SerializationUtil.ReadClassSafe(aInput, out ReplayData);
			return this;
		}
	
		/// <param name="aOutput">The data will be written into the stream</param>
		public void WriteBinary(BinaryWriter aOutput)
		{
			OptzSerializerClass<List<PlayerData>, PlayerData>.Write(aOutput, PlayersData);
			OptzSerializerClass<CommonDeck>.Write(aOutput, PlayedCards);
			SerializationUtil.WriteEnumDictionary(aOutput, CharactersPosition);
			OptzSerializerClass<List<WagonData>, WagonData>.Write(aOutput, Train);
			OptzSerializerClass<GameData>.Write(aOutput, GameData);
			OptzSerializer<int>.Write(aOutput, GameSeed);
			SerializationUtil.WriteClassSafe(aOutput, ReplayData);
		}
		
		public int CurVersion { get { return 1; } }
	}
}
