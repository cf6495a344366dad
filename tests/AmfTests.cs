using System;
using System.Collections.Generic;
using Amf;
using Xunit;

public class AmfTests
{
	private static object RoundTrip(object value)
	{
		AmfMessage message = new AmfMessage();
		message.Headers.Add(new AmfHeader { Name = "session", MustUnderstand = true, Value = "abc" });
		message.Bodies.Add(new AmfBody { Target = "GameService.call", Response = "/1", Value = value });
		AmfMessage read = AmfReader.Deserialize(AmfWriter.Serialize(message));
		Assert.Equal(3, read.Version);
		Assert.Equal("session", read.Headers[0].Name);
		Assert.True(read.Headers[0].MustUnderstand);
		Assert.Equal("abc", read.Headers[0].Value);
		Assert.Equal("GameService.call", read.Bodies[0].Target);
		Assert.Equal("/1", read.Bodies[0].Response);
		return read.Bodies[0].Value;
	}

	[Fact]
	public void ScalarsKeepTheirTypes()
	{
		DateTime date = new DateTime(2020, 5, 1, 12, 0, 0, DateTimeKind.Utc);
		object[] values = (object[])RoundTrip(new object[] { 7, -5, 1 << 28, 2.5, "text", true, null, date, new byte[] { 1, 2, 3 } });
		Assert.Equal(7, values[0]);
		Assert.Equal(-5, values[1]);
		Assert.Equal((double)(1 << 28), values[2]);	// beyond 29 bits: a double
		Assert.Equal(2.5, values[3]);
		Assert.Equal("text", values[4]);
		Assert.Equal(true, values[5]);
		Assert.Null(values[6]);
		Assert.Equal(date, values[7]);
		Assert.Equal(new byte[] { 1, 2, 3 }, values[8]);
	}

	[Fact]
	public void ArraysAndObjectsComeBackWithRepeatedStrings()
	{
		Amf3Array array = new Amf3Array();
		array.AssociativeArray["name"] = "name";
		array.DenseArray.Add(1);
		array.DenseArray.Add("name");
		Dictionary<string, object> members = new Dictionary<string, object> { { "name", "name" }, { "list", new List<object> { 3, 4 } } };
		object[] values = (object[])RoundTrip(new object[] { array, members, new { level = 2, name = "name" } });

		Amf3Array readArray = (Amf3Array)values[0];
		Assert.Equal("name", readArray.AssociativeArray["name"]);
		Assert.Equal(new List<object> { 1, "name" }, readArray.DenseArray);
		Dictionary<string, object> readMembers = (Dictionary<string, object>)values[1];
		Assert.Equal("name", readMembers["name"]);
		Assert.Equal(new List<object> { 3, 4 }, ((Amf3Array)readMembers["list"]).DenseArray);
		Dictionary<string, object> anonymous = (Dictionary<string, object>)values[2];
		Assert.Equal(2, anonymous["level"]);
		Assert.Equal("name", anonymous["name"]);
	}
}
