using System.Collections.Generic;
using Taldavex.HardcodedNetworkServiceSample.Network;
using Xunit;

namespace Game.Tests.Part005
{
	public class SampleNetworkTests
	{
		[Fact]
		public void SessionAnswerParsesItsIntegerTtl()
		{
			var json = (Dictionary<string, object>)MiniJSON.Json.Deserialize("{\"session\":\"s-17\",\"ttl\":3600}");

			var session = Test.ShowSessionResponse.ParseJson(json);

			Assert.Equal("s-17", session.Session);
			Assert.Equal(3600, session.Ttl);
		}
	}
}
