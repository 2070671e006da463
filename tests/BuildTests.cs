using System;
using System.Runtime.CompilerServices;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The build joins the numbered parts, FrimaTools and the stand-ins into one program: every type
	/// of it must load, and the serializer's type table must come up.
	/// </summary>
	public class BuildTests
	{
		[Fact]
		public void EveryTypeOfTheGameLoads()
		{
			Type[] lTypes = typeof(PlayRealSerializer).Assembly.GetTypes();

			Assert.Contains(lTypes, t => t.FullName == "com.garrarel.coltexpress.Game");
			Assert.Contains(lTypes, t => t.FullName == "allalor.coltexpress.input.TouchInfo");
		}

		[Fact]
		public void SerializerTypeTableInitializes()
		{
			RuntimeHelpers.RunClassConstructor(typeof(PlayRealSerializer).TypeHandle);

			Assert.NotNull(new PlayRealSerializer());
		}
	}
}
