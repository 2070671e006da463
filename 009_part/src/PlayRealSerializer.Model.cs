using System;

public sealed partial class PlayRealSerializer
{
	protected override int GetKeyImpl(Type type)
	{
		int key;
		return knownTypes.TryGetValue(type, out key) ? key : -1;
	}

	protected override void Serialize(int key, object value, ProtoBuf.ProtoWriter dest)
	{
		throw new NotImplementedException();
	}

	protected override object Deserialize(int key, object value, ProtoBuf.ProtoReader source)
	{
		switch (key)
		{
			case 222: return _222(value, source);
			case 223: return _223(value, source);
			case 224: return _224(value, source);
			case 225: return _225(value, source);
			case 226: return _226(value, source);
			case 228: return _228(value, source);
			case 230: return _230(value, source);
			case 231: return _231(value, source);
			case 232: return _232(value, source);
			case 233: return _233(value, source);
			case 234: return _234(value, source);
			case 235: return _235(value, source);
			case 237: return _237(value, source);
			case 239: return _239(value, source);
			case 240: return _240(value, source);
		}
		throw new NotImplementedException();
	}

	private static com.zenmerix.@async.AsyncIgnoreManagementRequest.Operation Read(com.zenmerix.@async.AsyncIgnoreManagementRequest.Operation value, ProtoBuf.ProtoReader reader)
	{
		return (com.zenmerix.@async.AsyncIgnoreManagementRequest.Operation)reader.ReadInt32();
	}

	private static com.zenmerix.@async.GameObservedRequest.Status Read(com.zenmerix.@async.GameObservedRequest.Status value, ProtoBuf.ProtoReader reader)
	{
		return (com.zenmerix.@async.GameObservedRequest.Status)reader.ReadInt32();
	}

	private static com.zenmerix.@async.GameNotification.Event Read(com.zenmerix.@async.GameNotification.Event value, ProtoBuf.ProtoReader reader)
	{
		return (com.zenmerix.@async.GameNotification.Event)reader.ReadInt32();
	}

	private static com.zenmerix.@async.GameConfiguration.GameMode Read(com.zenmerix.@async.GameConfiguration.GameMode value, ProtoBuf.ProtoReader reader)
	{
		return (com.zenmerix.@async.GameConfiguration.GameMode)reader.ReadInt32();
	}

	private static com.zenmerix.@async.GameConfiguration.Observers Read(com.zenmerix.@async.GameConfiguration.Observers value, ProtoBuf.ProtoReader reader)
	{
		return (com.zenmerix.@async.GameConfiguration.Observers)reader.ReadInt32();
	}

	private static com.zenmerix.@async.TableRequest.Type Read(com.zenmerix.@async.TableRequest.Type value, ProtoBuf.ProtoReader reader)
	{
		return (com.zenmerix.@async.TableRequest.Type)reader.ReadInt32();
	}

	private static com.zenmerix.@async.BuddyListRequest.Action Read(com.zenmerix.@async.BuddyListRequest.Action value, ProtoBuf.ProtoReader reader)
	{
		return (com.zenmerix.@async.BuddyListRequest.Action)reader.ReadInt32();
	}

	private static com.zenmerix.@async.BuddyListRequest.Kind Read(com.zenmerix.@async.BuddyListRequest.Kind value, ProtoBuf.ProtoReader reader)
	{
		return (com.zenmerix.@async.BuddyListRequest.Kind)reader.ReadInt32();
	}

	private static com.zenmerix.GameRankingInfo.RankingUpdateCondition Read(com.zenmerix.GameRankingInfo.RankingUpdateCondition value, ProtoBuf.ProtoReader reader)
	{
		return (com.zenmerix.GameRankingInfo.RankingUpdateCondition)reader.ReadInt32();
	}

	private static com.zenmerix.Achievement.Type Read(com.zenmerix.Achievement.Type value, ProtoBuf.ProtoReader reader)
	{
		return (com.zenmerix.Achievement.Type)reader.ReadInt32();
	}

	private static com.zenmerix.Achievement.Unicity Read(com.zenmerix.Achievement.Unicity value, ProtoBuf.ProtoReader reader)
	{
		return (com.zenmerix.Achievement.Unicity)reader.ReadInt32();
	}

	private static com.zenmerix.Achievement.Status Read(com.zenmerix.Achievement.Status value, ProtoBuf.ProtoReader reader)
	{
		return (com.zenmerix.Achievement.Status)reader.ReadInt32();
	}

	private static com.zenmerix.game.push.Devices.Type Read(com.zenmerix.game.push.Devices.Type value, ProtoBuf.ProtoReader reader)
	{
		return (com.zenmerix.game.push.Devices.Type)reader.ReadInt32();
	}

	private static com.zenmerix.@async.AutomatchGameData.Requirement.Function Read(com.zenmerix.@async.AutomatchGameData.Requirement.Function value, ProtoBuf.ProtoReader reader)
	{
		return (com.zenmerix.@async.AutomatchGameData.Requirement.Function)reader.ReadInt32();
	}

	private static com.zenmerix.@async.AutomatchGameData.Requirement.Type Read(com.zenmerix.@async.AutomatchGameData.Requirement.Type value, ProtoBuf.ProtoReader reader)
	{
		return (com.zenmerix.@async.AutomatchGameData.Requirement.Type)reader.ReadInt32();
	}
}
