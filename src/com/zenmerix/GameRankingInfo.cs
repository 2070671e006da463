/*
 * ProtoBuf contract whose only member is the nested RankingUpdateCondition enumeration.
 */
using ProtoBuf;

namespace com.zenmerix
{
	[ProtoContract]
	public class GameRankingInfo
	{
		public enum RankingUpdateCondition
		{
			Always,
			GameCompleted,
			Never
		}
	}
}
