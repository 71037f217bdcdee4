/*
 * Tests the framework the jobs rest on inside the one booted game that the "Game" collection
 * shares: JSON parsing and writing, the sysConfig settings, event delivery and the primary ticker.
 * Time moves only through myGame.Frames, so job timing is checked in frames. Listeners are
 * unlistened and the repeating job is cancelled so that later tests sharing the game don't see
 * them.
 */
using System;
using System.Collections.Generic;
using Alignments;
using App.Jobs;
using ni.events;
using ni.serialization;
using ni.utils.str;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// The framework pieces the jobs rest on, through the first commit's classes that use them.
	/// </summary>
	[Collection("Game")]
	public class FoundationTests
	{
		private readonly GameFixture myGame;

		public FoundationTests(GameFixture game)
		{
			myGame = game;
		}

		/// <summary>
		/// An event type private to these tests, so only the listeners registered here receive it;
		/// Value tells the deliveries apart.
		/// </summary>
		private class TestEvent : AbstractEvent
		{
			public int Value;
		}

		[Fact]
		public void JsonSerializerReadsAndWritesBackADocument()
		{
			JsonSerializer read = JsonSerializer.createFromText(
				"{\"text\": \"a \\\"quoted\\\" \\\\ line\\nnext \\u00e9\", \"big\": 12345678901, \"ratio\": 1.5, " +
				"\"flag\": true, \"none\": null, \"items\": [{\"name\": \"x\"}, {\"name\": \"y\"}]}");

			Assert.Equal("a \"quoted\" \\ line\nnext \u00e9", read.getString("text"));
			Assert.Equal(12345678901L, read.getLong("big"));
			Assert.Equal(1.5f, read.getFloat("ratio"));
			Assert.True(read.getBool("flag"));
			Assert.Equal("y", read.getArray("items").getItem(1).getString("name"));
			Assert.Equal(7, read.getInt("missing", 7));

			// Parsing the serialized text and serializing it again must give the same text.
			JsonSerializer again = JsonSerializer.createFromText(read.serialize());
			Assert.Equal(read.serialize(), again.serialize());
			Assert.Equal(12345678901L, again.getLong("big"));
			Assert.Equal("a \"quoted\" \\ line\nnext \u00e9", again.getString("text"));
		}

		[Fact]
		public void JsonSerializerReadsDataFilesFromDiskAndRefusesMissingOnes()
		{
			JsonSerializer config = JsonSerializer.createFromTextFile(Str.create("Config/sysConfig"));

			Assert.Equal("egypt.EgyptBootManager", config.getString("bootManagerClass"));
			// With false, a missing file gives null; without it, FileNotFoundException is thrown.
			Assert.Null(JsonSerializer.createFromTextFile(Str.create("Config/noSuchFile"), false));
			Assert.Throws<System.IO.FileNotFoundException>(() => JsonSerializer.createFromTextFile(Str.create("Config/noSuchFile")));
		}

		[Fact]
		public void AppConfig2ReadsTheSysConfig()
		{
			Assert.Equal("egypt.EgyptBootManager", AppConfig2.GetBootManagerClass().String);
			Assert.Same(AppConfig2.GetBootManagerClass(), AppConfig2.GetString("bootManagerClass"));
			// The shipped sysConfig has both modes off; DebugTests turns them on in a copy of the
			// data.
			Assert.False(AppConfig2.IsDebugMode());
			Assert.False(AppConfig2.IsCheatMode());
			Assert.Equal(2, AppConfig2.GetLevelsNumber());
			Assert.Equal("Data/Windows/mainMenuStandard", AppConfig2.GetStartLevel().String);
		}

		[Fact]
		public void EventsAreDeliveredInOrderUntilUnlistened()
		{
			List<string> heard = new List<string>();
			IListenerHolder first = GameContext.Events.registerListener<TestEvent>(e => heard.Add("first " + e.Value));
			IListenerHolder second = GameContext.Events.registerListener<TestEvent>(e => heard.Add("second " + e.Value));

			GameContext.Events.fireEvent(new TestEvent { Value = 1 });
			// Delivery follows registration order: value 2 reaches only the second listener and
			// value 3 reaches none.
			first.unlisten();
			GameContext.Events.fireEvent(new TestEvent { Value = 2 });
			second.unlisten();
			GameContext.Events.fireEvent(new TestEvent { Value = 3 });

			Assert.Equal(new[] { "first 1", "second 1", "second 2" }, heard);
		}

		[Fact]
		public void JobsRunWhenDueRepeatAndStopWhenCancelled()
		{
			int once = 0;
			int repeated = 0;
			GameContext.PrimaryTicker.Add(200, () => once++, "test once");
			Job repeat = GameContext.PrimaryTicker.Add(100, () => repeated++, "test repeat", true);

			myGame.Frames(6);
			Assert.Equal(0, once);
			myGame.Frames(12);
			Assert.Equal(1, once);
			// The range allows for where the 100 interval falls against frame boundaries.
			Assert.InRange(repeated, 2, 3);

			GameContext.PrimaryTicker.Cancel(repeat);
			int atCancel = repeated;
			myGame.Frames(30);
			Assert.Equal(1, once);
			Assert.Equal(atCancel, repeated);
		}

		[Fact]
		public void AFailingJobIsReportedAndTheTickerGoesOn()
		{
			int ran = 0;
			// The shared game may already hold reported exceptions from earlier tests, so only the
			// increase is checked.
			int reported = GameContext.Errors.getAllExceptions().Count;
			GameContext.PrimaryTicker.Add(0, () => throw new InvalidOperationException("job failure"), "test failing");
			// Both jobs are due at once; the second still runs after the first throws.
			GameContext.PrimaryTicker.Add(0, () => ran++, "test after failing");

			myGame.Frames(3);

			Assert.Equal(1, ran);
			Assert.Equal(reported + 1, GameContext.Errors.getAllExceptions().Count);
		}
	}
}
