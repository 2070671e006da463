/*
 * Turns requests into protocol-buffer bytes and back by reflection over [ProtoMember] members, on
 * top of the key table knownTypes that maps each type to an int. A request is framed with a
 * Base128 length prefix whose field number is its type's key, and ReadRequest maps that number
 * back through TypeOfKey. Deserialize sends some keys to dedicated readers and reads every other
 * key through ReadFields, which like WriteFields walks the member table cached per type in
 * s_Members. Values declared as a keyed interface or abstract class travel inside a wrapper
 * message whose single field number picks the concrete class, so writer and reader must share the
 * same knownTypes order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using ProtoBuf;

public sealed partial class PlayRealSerializer
{
	/// <summary>
	/// Cache of each type's member table, filled once per type by Members; every access goes
	/// through the lock there.
	/// </summary>
	private static readonly Dictionary<Type, Dictionary<int, MemberInfo>> s_Members = new Dictionary<Type, Dictionary<int, MemberInfo>>();

	/// <summary>
	/// Writes one request as the game server connection frames it: a length-prefixed message whose
	/// field number is the request type's key, so the reader knows the type.
	/// </summary>
	public void WriteRequest(Stream aStream, object aRequest)
	{
		SerializeWithLengthPrefix(aStream, aRequest, aRequest.GetType(), PrefixStyle.Base128, GetKeyImpl(aRequest.GetType()));
	}

	/// <summary>
	/// The next request on the stream, or null when the stream ends.
	/// </summary>
	public object ReadRequest(Stream aStream)
	{
		// TypeOfKey maps the prefix's field number to the request class, so the caller reads
		// requests without naming their type in advance.
		return DeserializeWithLengthPrefix(aStream, null, null, PrefixStyle.Base128, 0, TypeOfKey);
	}

	protected override int GetKeyImpl(Type type)
	{
		int key;
		// Types missing from knownTypes get -1.
		return knownTypes.TryGetValue(type, out key) ? key : -1;
	}

	protected override void Serialize(int key, object value, ProtoBuf.ProtoWriter dest)
	{
		// The key is not used: the fields come from the value's runtime type.
		WriteFields(value, dest);
	}

	protected override object Deserialize(int key, object value, ProtoBuf.ProtoReader source)
	{
		switch (key)
		{
			// These keys have dedicated readers; every other key is read by reflection below.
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
		// With no existing value, a fresh instance of the key's class is filled.
		return ReadFields(value ?? Activator.CreateInstance(TypeOfKey(key)), source);
	}

	/// <summary>
	/// The class that a key stands for (a key shared with an interface stands for its first class).
	/// </summary>
	private static Type TypeOfKey(int aKey)
	{
		// The first concrete class met while enumerating knownTypes wins, so abstract entries
		// sharing the key are passed over; an unknown key gives null.
		foreach (KeyValuePair<Type, int> lKnown in knownTypes)
		{
			if (lKnown.Value == aKey && !lKnown.Key.IsAbstract)
			{
				return lKnown.Key;
			}
		}
		return null;
	}

	/// <summary>
	/// The [ProtoMember] fields and properties of a type, by field number.
	/// </summary>
	private static Dictionary<int, MemberInfo> Members(Type aType)
	{
		lock (s_Members)
		{
			Dictionary<int, MemberInfo> lMembers;
			if (!s_Members.TryGetValue(aType, out lMembers))
			{
				lMembers = new Dictionary<int, MemberInfo>();
				// Public and non-public instance fields and properties are scanned; if two members
				// carry the same tag, the one scanned later replaces the earlier.
				foreach (MemberInfo lMember in aType.GetMembers(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				{
					ProtoMemberAttribute lAttribute = lMember.GetCustomAttribute<ProtoMemberAttribute>();
					if (lAttribute != null)
					{
						lMembers[lAttribute.Tag] = lMember;
					}
				}
				s_Members[aType] = lMembers;
			}
			return lMembers;
		}
	}

	private static bool IsPolymorphic(Type aType)
	{
		// Only interfaces and abstract classes that have their own key are wrapped; any other
		// declared type is written as it is.
		return (aType.IsInterface || aType.IsAbstract) && knownTypes.ContainsKey(aType);
	}

	/// <summary>
	/// The classes that share a polymorphic type's key, in the order knownTypes lists them.
	/// </summary>
	private static List<Type> Subtypes(Type aDeclared)
	{
		int lKey = knownTypes[aDeclared];
		List<Type> lTypes = new List<Type>();
		foreach (KeyValuePair<Type, int> lKnown in knownTypes)
		{
			// A class counts when it shares the key, is concrete and can be assigned to the
			// declared type.
			if (lKnown.Value == lKey && !lKnown.Key.IsAbstract && aDeclared.IsAssignableFrom(lKnown.Key))
			{
				lTypes.Add(lKnown.Key);
			}
		}
		return lTypes;
	}

	private static int SubtypeNumber(Type aDeclared, Type aConcrete)
	{
		int lIndex = Subtypes(aDeclared).IndexOf(aConcrete);
		if (lIndex < 0)
		{
			throw new InvalidOperationException(aConcrete + " is not a known " + aDeclared);
		}
		// Numbers start at 1 because protocol buffers reserve field number 0: the third class in
		// Subtypes is written as field 3.
		return lIndex + 1;
	}

	private static Type SubtypeOf(Type aDeclared, int aNumber)
	{
		List<Type> lTypes = Subtypes(aDeclared);
		// A number outside 1..count gives null, which ReadField skips.
		return aNumber >= 1 && aNumber <= lTypes.Count ? lTypes[aNumber - 1] : null;
	}

	private static Type TypeOf(MemberInfo aMember)
	{
		FieldInfo lField = aMember as FieldInfo;
		return lField != null ? lField.FieldType : ((PropertyInfo)aMember).PropertyType;
	}

	private static object Get(MemberInfo aMember, object aTarget)
	{
		FieldInfo lField = aMember as FieldInfo;
		return lField != null ? lField.GetValue(aTarget) : ((PropertyInfo)aMember).GetValue(aTarget);
	}

	private static void Set(MemberInfo aMember, object aTarget, object aValue)
	{
		FieldInfo lField = aMember as FieldInfo;
		if (lField != null)
		{
			lField.SetValue(aTarget, aValue);
		}
		else
		{
			((PropertyInfo)aMember).SetValue(aTarget, aValue);
		}
	}

	/// <summary>
	/// Writes every member that has a value; a list is written as its items, one field each.
	/// </summary>
	private static void WriteFields(object aValue, ProtoWriter aWriter)
	{
		foreach (KeyValuePair<int, MemberInfo> lMember in Members(aValue.GetType()))
		{
			object lValue = Get(lMember.Value, aValue);
			Type lType = TypeOf(lMember.Value);
			// A byte[] is an IList but goes out as one bytes field; any other list repeats the
			// member's field number once per item, so an empty or null list writes nothing, and
			// items of a non-generic list type are declared as object.
			if (lValue is IList && !(lValue is byte[]))
			{
				Type lItemType = lType.IsGenericType ? lType.GetGenericArguments()[0] : typeof(object);
				foreach (object lItem in (IList)lValue)
				{
					WriteField(lMember.Key, lItem, lItemType, aWriter);
				}
			}
			else if (lValue != null)
			{
				// A null member is left out, so the reader keeps the new object's default for it.
				WriteField(lMember.Key, lValue, lType, aWriter);
			}
		}
	}

	/// <summary>
	/// A value declared as an interface or an abstract class (an IEvent, an IPlayerSeat) is written
	/// as a message holding one field: the value itself, numbered by its class's place among the
	/// classes that share the declared type's key (for IEvent: GameInitialized 1, NextPlayerTurn 2…).
	/// </summary>
	private static void WriteField(int aNumber, object aValue, Type aDeclared, ProtoWriter aWriter)
	{
		if (IsPolymorphic(aDeclared))
		{
			// For example, an interface field 5 holding the second class that shares the key
			// becomes field 5, length-delimited, containing field 2 with that class's own fields.
			ProtoWriter.WriteFieldHeader(aNumber, WireType.String, aWriter);
			SubItemToken lToken = ProtoWriter.StartSubItem(aValue, aWriter);
			// The recursive call passes the runtime class, which is concrete, so it is not wrapped
			// again.
			WriteField(SubtypeNumber(aDeclared, aValue.GetType()), aValue, aValue.GetType(), aWriter);
			ProtoWriter.EndSubItem(lToken, aWriter);
			return;
		}
		switch (aValue)
		{
			case string lString:
				ProtoWriter.WriteFieldHeader(aNumber, WireType.String, aWriter);
				ProtoWriter.WriteString(lString, aWriter);
				break;
			case byte[] lBytes:
				ProtoWriter.WriteFieldHeader(aNumber, WireType.String, aWriter);
				ProtoWriter.WriteBytes(lBytes, aWriter);
				break;
			case bool lBool:
				ProtoWriter.WriteFieldHeader(aNumber, WireType.Variant, aWriter);
				ProtoWriter.WriteBoolean(lBool, aWriter);
				break;
			case int _:
			case Enum _:
				// int and every enum share the int32 varint form; Convert.ToInt32 takes the enum's
				// underlying number.
				ProtoWriter.WriteFieldHeader(aNumber, WireType.Variant, aWriter);
				ProtoWriter.WriteInt32(Convert.ToInt32(aValue), aWriter);
				break;
			case long lLong:
				ProtoWriter.WriteFieldHeader(aNumber, WireType.Variant, aWriter);
				ProtoWriter.WriteInt64(lLong, aWriter);
				break;
			case float lFloat:
				ProtoWriter.WriteFieldHeader(aNumber, WireType.Fixed32, aWriter);
				ProtoWriter.WriteSingle(lFloat, aWriter);
				break;
			default:
				// Any other value is a nested message holding its own members.
				ProtoWriter.WriteFieldHeader(aNumber, WireType.String, aWriter);
				SubItemToken lToken = ProtoWriter.StartSubItem(aValue, aWriter);
				WriteFields(aValue, aWriter);
				ProtoWriter.EndSubItem(lToken, aWriter);
				break;
		}
	}

	/// <summary>
	/// Reads the fields into aValue; a repeated field adds to its list. Unknown fields are skipped.
	/// </summary>
	private static object ReadFields(object aValue, ProtoReader aReader)
	{
		Dictionary<int, MemberInfo> lMembers = Members(aValue.GetType());
		int lNumber;
		// ReadFieldHeader returns 0 at the end of the current message, which ends the loop.
		while ((lNumber = aReader.ReadFieldHeader()) > 0)
		{
			MemberInfo lMember;
			if (!lMembers.TryGetValue(lNumber, out lMember))
			{
				aReader.SkipField();
				continue;
			}
			Type lType = TypeOf(lMember);
			// Only List<T> members collect repeats: each occurrence appends one item, and the list
			// is created and stored the first time the member is null.
			if (lType.IsGenericType && lType.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList lList = (IList)Get(lMember, aValue);
				if (lList == null)
				{
					lList = (IList)Activator.CreateInstance(lType);
					Set(lMember, aValue, lList);
				}
				lList.Add(ReadField(lType.GetGenericArguments()[0], aReader));
			}
			else
			{
				// Nullable members are read as their underlying type, so an int? member reads an
				// int.
				Set(lMember, aValue, ReadField(Nullable.GetUnderlyingType(lType) ?? lType, aReader));
			}
		}
		return aValue;
	}

	private static object ReadField(Type aType, ProtoReader aReader)
	{
		if (IsPolymorphic(aType))
		{
			object lItem = null;
			SubItemToken lWrapper = ProtoReader.StartSubItem(aReader);
			int lNumber;
			// If the wrapper carries several known fields the last one read is kept; none gives
			// null.
			while ((lNumber = aReader.ReadFieldHeader()) > 0)
			{
				Type lConcrete = SubtypeOf(aType, lNumber);
				if (lConcrete == null)
				{
					aReader.SkipField();
					continue;
				}
				lItem = ReadField(lConcrete, aReader);
			}
			ProtoReader.EndSubItem(lWrapper, aReader);
			return lItem;
		}
		if (aType == typeof(string))
		{
			return aReader.ReadString();
		}
		if (aType == typeof(byte[]))
		{
			// AppendBytes with null starts a new array for the field's bytes.
			return ProtoReader.AppendBytes(null, aReader);
		}
		if (aType == typeof(bool))
		{
			return aReader.ReadBoolean();
		}
		if (aType.IsEnum)
		{
			return Enum.ToObject(aType, aReader.ReadInt32());
		}
		if (aType == typeof(int))
		{
			return aReader.ReadInt32();
		}
		if (aType == typeof(long))
		{
			return aReader.ReadInt64();
		}
		if (aType == typeof(float))
		{
			return aReader.ReadSingle();
		}
		// Any other type is a nested message read into a new instance made by its parameterless
		// constructor.
		SubItemToken lToken = ProtoReader.StartSubItem(aReader);
		object lValue = ReadFields(Activator.CreateInstance(aType), aReader);
		ProtoReader.EndSubItem(lToken, aReader);
		return lValue;
	}

	/// <summary>
	/// Each of these overloads reads an int32 and casts it to its enum, so numbers without a named
	/// value pass through unchanged.
	/// </summary>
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
