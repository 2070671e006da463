/*
 * ProtoBuf contract class with no members declared in it.
 */
using ProtoBuf;

namespace com.zenmerix
{
	[ProtoContract]
	public class Table
	{
	}
}
