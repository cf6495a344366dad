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

	/// <summary>What the calls send and the server answers: ints, strings, booleans, lists, objects and the config's array.</summary>
	[Fact]
	public void CallValuesComeBackWithTheirTypesAndRepeatedStrings()
	{
		Amf3Array config = new Amf3Array();
		config.AssociativeArray["name"] = "name";
		config.DenseArray.Add(1);
		Dictionary<string, object> answer = new Dictionary<string, object> { { "name", "name" }, { "list", new List<object> { 3, 4 } } };
		object[] values = (object[])RoundTrip(new object[] { 7, -5, "text", true, new List<object> { "100002" }, config, answer });

		Assert.Equal(7, values[0]);
		Assert.Equal(-5, values[1]);
		Assert.Equal("text", values[2]);
		Assert.Equal(true, values[3]);
		Assert.Equal(new List<object> { "100002" }, ((Amf3Array)values[4]).DenseArray);
		Amf3Array readConfig = (Amf3Array)values[5];
		Assert.Equal("name", readConfig.AssociativeArray["name"]);
		Assert.Equal(new List<object> { 1 }, readConfig.DenseArray);
		Dictionary<string, object> readAnswer = (Dictionary<string, object>)values[6];
		Assert.Equal("name", readAnswer["name"]);
		Assert.Equal(new List<object> { 3, 4 }, ((Amf3Array)readAnswer["list"]).DenseArray);
	}
}
