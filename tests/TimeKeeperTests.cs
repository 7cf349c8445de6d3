/*
 * Drives TimeKeeper's Stopwatch and Timer on TimeVariables with frames of fixed length from
 * Engine, then reads the formatted time and the counts. The global clock on GameManager.Master
 * advances as Engine runs frames; the other tests call the keeper directly after each frame
 * through Run, so the counted time is the sum of the frame lengths.
 */
using UnityEngine;
using Xunit;

namespace Tests
{
	public class TimeKeeperTests
	{
		[Fact]
		public void GlobalStopwatchRunsEveryFrameOnTheGameManager()
		{
			string root = TestGame.Start();
			TimeVariables clock = GameManager.Master.GlobalTime;
			Engine.Run(5.5f);
			Assert.Equal("00:05", clock.time);
			Assert.Equal(5, clock.trueTimeInt);
			// It counts on across a scene load (which reads master.dat and saves it again), and the time
			// saved there comes back at the next start.
			UnityEngine.SceneManagement.SceneManager.LoadScene("LoadingScene");
			Engine.Run(2f);
			Assert.Equal(7, clock.trueTimeInt);
			// The restart reuses the same folder, and the clock comes back at 5, the value saved
			// at the scene load, not the 7 reached after it.
			TestGame.Start(root: root);
			Engine.Frame();
			Assert.Equal(5, GameManager.Master.GlobalTime.trueTimeInt);
		}

		[Fact]
		public void StopwatchCarriesIntoMinutesHoursAndDays()
		{
			TestGame.Start();
			TimeKeeper keeper = GameManager.Master.timeKeeper;
			var tv = new TimeVariables();
			// 60 s give 01:00; 65.5 more make 125.5, shown as 02:05; an hour more gives 3725 s,
			// shown with hours.
			Run(keeper.Stopwatch, tv, 60f);
			Assert.Equal("01:00", tv.time);
			Run(keeper.Stopwatch, tv, 65.5f);
			Assert.Equal("02:05", tv.time);
			Run(keeper.Stopwatch, tv, 3600f);
			Assert.Equal("01:02:05", tv.time);
			Assert.Equal(3725, tv.trueTimeInt);
			Run(keeper.Stopwatch, tv, 86400f);
			Assert.Equal("01:01:02:05", tv.time);
		}

		[Fact]
		public void TimerCountsDownBorrowsAndStopsAtZero()
		{
			TestGame.Start();
			TimeKeeper keeper = GameManager.Master.timeKeeper;
			// 1 h 1 min 2 s is 3662 s; 3 s less is 3659, and with the hour borrowed into minutes
			// it shows as 60:59.
			var tv = new TimeVariables { minutes = 1, hours = 1, secondsF = 2f };
			Run(keeper.Timer, tv, 3f);
			Assert.Equal(0, tv.hours);
			Assert.Equal("60:59", tv.time);
			Assert.Equal(3659f, tv.trueTime);
			Run(keeper.Timer, tv, 3700f);
			Assert.Equal("00:00", tv.time);
			Assert.True(tv.trueTime <= 0f);
		}

		[Fact]
		public void IgnoreTimeScaleAndMultiplierChangeThePace()
		{
			TestGame.Start();
			TimeKeeper keeper = GameManager.Master.timeKeeper;
			var scaled = new TimeVariables();
			var unscaled = new TimeVariables { ignoreTimeScale = true };
			var doubled = new TimeVariables { timeMultiplier = 2f };
			Time.timeScale = 0f;
			// With timeScale 0, 48 frames of 0.125 s give 6 s only to the unscaled watch; at scale
			// 1, 24 frames give 3 s, doubled to 6.
			for (int i = 0; i < 48; i++) { Engine.Frame(0.125f); keeper.Stopwatch(scaled); keeper.Stopwatch(unscaled); }
			Time.timeScale = 1f;
			for (int i = 0; i < 24; i++) { Engine.Frame(0.125f); keeper.Stopwatch(doubled); }
			Assert.Equal(0, scaled.seconds);
			Assert.Equal(6, unscaled.seconds);
			Assert.Equal(6, doubled.seconds);
		}

		// One frame a second of game time, each followed by the keeper's call, as a script's Update makes it.
		static void Run(System.Action<TimeVariables> call, TimeVariables tv, float seconds)
		{
			for (float t = 0; t < seconds; t += 0.5f) { Engine.Frame(0.5f); call(tv); }
		}
	}
}
