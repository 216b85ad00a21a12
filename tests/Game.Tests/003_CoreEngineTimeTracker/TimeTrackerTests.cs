/*
 * Checks the time tracker's JSON report after one plain tag and one session tag tracked twice,
 * with a pause in between. The test then reads the report back with MiniJSON. It runs in xUnit's
 * "Engine" collection, so it never runs in parallel with the other engine tests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using CoreEngine.TimeTracker;
using UnityEngine;
using Xunit;

namespace Game.Tests.CoreEngineTimeTracker
{
	[Collection("Engine")]
	public class TimeTrackerTests
	{
		public TimeTrackerTests()
		{
			TestEngine.Reset("TimeTrackerTests");
		}

		[Fact]
		public void ReportsEachStoppedTagWithItsDurationAsJson()
		{
			var tracker = new GameObject("TimeTracker").AddComponent<TimeTracker>();
			// The scene's serialized threshold list, empty as Unity gives it.
			var thresholds = typeof(TimeTracker).GetField("m_TagTimeThreshold", BindingFlags.Instance | BindingFlags.NonPublic);
			// The private field is set through reflection to an empty array of its own element
			// type, so the test never has to name that type.
			thresholds.SetValue(tracker, Array.CreateInstance(thresholds.FieldType.GetElementType(), 0));
			EngineHost.Step();

			TimeTracker.ActivateTracking("1.4");
			TimeTracker.StartTracking("load");
			TimeTracker.StartSessionTracking("session");
			Thread.Sleep(50);
			TimeTracker.StopTracking("load");
			TimeTracker.StopSessionTracking("session");
			// This pause must not count toward the session. The upper bound checked below is 400
			// ms, and counting the gap would give about 50 + 400 + 50 = 500 ms.
			Thread.Sleep(400);
			TimeTracker.StartSessionTracking("session");
			Thread.Sleep(50);
			TimeTracker.StopSessionTracking("session");
			EngineHost.Step();

			var report = (List<object>)MiniJSON.Json.Deserialize(TimeTracker.GetJsonReport());
			// There are two entries, not three: the two spans of "session" come back as one entry.
			Assert.Equal(2, report.Count);
			var load = (Dictionary<string, object>)report[0];
			var session = (Dictionary<string, object>)report[1];
			Assert.Equal("load", load["Tag"]);
			Assert.Equal("1.4", load["Version"]);
			// MiniJSON reads JSON integers as long, so the memory size is cast to long before
			// comparing.
			Assert.Equal((long)SystemInfo.systemMemorySize, load["TotalRAM"]);
			Assert.Equal("session", session["Tag"]);
			var sessionTime = TimeSpan.Parse((string)session["Duration"]);
			// The two 50 ms spans add up to roughly 100 ms, which is why the lower bound is 100
			// ms.
			Assert.InRange(sessionTime, TimeSpan.FromMilliseconds(100), TimeSpan.FromMilliseconds(400));
			Assert.True(TimeSpan.Parse((string)load["Duration"]) >= TimeSpan.FromMilliseconds(50));
		}
	}
}
