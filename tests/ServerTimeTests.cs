/*
 * Checks the server clock: the startup fetch and its repeat, the offline fallback when no status
 * 200 answer arrives, the daily reset on the title, the TimeKeeper helpers and user registration.
 * Runs that need the time pass a TimeServer's Url to Boot.Run. Logged pulls a time the game
 * printed after a label and parses it with the invariant culture, so the result does not depend on
 * the machine's settings. BareGame.At builds a game whose clock starts at a given moment, for
 * tests that call Update or TimeKeeper directly.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

public class ServerTimeTests {
	static DateTime Logged(string output, string label) {
		string value = Regex.Match(output, label + ": (.*)").Groups[1].Value;
		return DateTime.Parse(value, CultureInfo.InvariantCulture);
	}

	[Fact]
	public void StartFetchesTheTimeShiftedByTheSavedOffsetAndFetchesAgainAfter300Seconds() {
		string folder = SaveFile.Made(d => d.UtcOffset = TimeSpan.FromHours(9));
		using (TimeServer server = new TimeServer()) {
			// 303 covers the first fetch and the one 300 later, so two status 200 answers are
			// logged.
			string output = Boot.Run(folder, "wait 303", server.Url);

			// Local Time is the server time plus the saved nine-hour offset.
			Assert.Equal(TimeSpan.FromHours(9), Logged(output, "Local Time") - Logged(output, "Server Time"));
			Assert.Equal(2, Regex.Matches(output, "Server Time json: \\{\"statusCode\":200").Count);
		}
	}

	[Fact]
	public void ClockAdvancesOneSecondEvery30Updates() {
		DateTime start = new DateTime(2026, 5, 1, 12, 0, 0);
		Game game = BareGame.At(start);

		// 59 updates pass one 30-update step but not a second, so the clock is exactly one second
		// on.
		for (int i = 0; i < 59; i++) game.server.Update();

		Assert.Equal(start.AddSeconds(1), game.server.time);
	}

	[Fact]
	public void WithoutAnAnswerOf200TheGameStaysOfflineAndStarts() {
		// With no server URL nothing is fetched and no Local Time is logged, yet the game still
		// reaches the title.
		string offline = Boot.Run(Boot.NewSaveFolder(), "wait 4;screen");
		Assert.DoesNotContain("Local Time", offline);
		Assert.Contains("text \"Under this kindergarten", offline);

		// A listener on a free local port answers one request with 403 in the JSON body; the game
		// logs the reply but stays offline.
		using (HttpListener refusing = new HttpListener()) {
			refusing.Prefixes.Add("http://127.0.0.1:" + TimeServer.FreePort() + "/");
			refusing.Start();
			// On another task because GetContext blocks until the game connects.
			Task.Run(() => {
				HttpListenerContext context = refusing.GetContext();
				byte[] body = Encoding.UTF8.GetBytes("{\"statusCode\":403,\"body\":{\"serverTime\":\"2026-01-01T00:00:00\"}}");
				context.Response.OutputStream.Write(body, 0, body.Length);
				context.Response.Close();
			});
			string refused = Boot.Run(Boot.NewSaveFolder(), "wait 4", refusing.Prefixes.First());
			Assert.Contains("Server Time json: {\"statusCode\":403", refused);
			Assert.DoesNotContain("Local Time", refused);
		}
	}

	[Fact]
	public void TitleOnALaterDayResetsTheDailyCounts() {
		string folder = SaveFile.Made(d => {
			d.tutorialsCompleted.Add((int)Tutorial.Scenes.Intro);
			// Last check a day ago, so the title finds a new day: roulette ready, today's counts
			// zeroed and this start counted as the first.
			d.lastNewDayCheck = DateTime.UtcNow.AddDays(-1);
			d.todaysPlays = 3;
			d.todaysVideoViews = 2;
			d.todaysGameStartups = 5;
		});
		using (TimeServer server = new TimeServer()) {
			Assert.Contains("New day!", Boot.Run(folder, "wait 4", server.Url));
		}

		SaveDataManager.SaveData saved = SaveFile.Read(folder);
		Assert.True(saved.rouletteReady);
		Assert.Equal(0, saved.todaysPlays);
		Assert.Equal(0, saved.todaysVideoViews);
		Assert.Equal(1, saved.todaysGameStartups);
	}

	[Fact]
	public void SameDayOrOfflineResetsNothing() {
		Action<SaveDataManager.SaveData> playedToday = d => {
			d.tutorialsCompleted.Add((int)Tutorial.Scenes.Intro);
			d.lastNewDayCheck = DateTime.UtcNow.Add(d.UtcOffset);
			d.todaysPlays = 3;
		};
		string sameDay = SaveFile.Made(playedToday);
		using (TimeServer server = new TimeServer()) {
			Assert.DoesNotContain("New day!", Boot.Run(sameDay, "wait 4", server.Url));
		}
		Assert.Equal(3, SaveFile.Read(sameDay).todaysPlays);

		// Yesterday's check but no time server, so nothing is reset without the server's time.
		string offline = SaveFile.Made(d => { playedToday(d); d.lastNewDayCheck = d.lastNewDayCheck.AddDays(-1); });
		Assert.DoesNotContain("New day!", Boot.Run(offline, "wait 4"));
		Assert.Equal(3, SaveFile.Read(offline).todaysPlays);
	}

	[Fact]
	public void TimeKeeperRules() {
		Game game = BareGame.At(new DateTime(2026, 5, 1, 12, 0, 0));
		TimeKeeper keeper = game.timeKeeper;

		// Parse sets a clock time on the keeper's day and gives midnight of that day for
		// unreadable text.
		Assert.Equal(new DateTime(2026, 5, 1, 18, 30, 0), keeper.Parse("HH:mm", "18:30"));
		Assert.Equal(new DateTime(2026, 5, 1), keeper.Parse("HH:mm", "not a time"));
		Assert.True(keeper.BetweenTimes(keeper.Parse("HH:mm", "11:59"), keeper.Parse("HH:mm", "12:01")));
		// The window starting at 12:00 is false exactly at 12:00.
		Assert.False(keeper.BetweenTimes(keeper.Parse("HH:mm", "12:00"), keeper.Parse("HH:mm", "13:00")));
		Assert.Equal(90, keeper.MinutesSince(new DateTime(2026, 5, 1, 10, 30, 0)));
		// 90 seconds ahead gives -1, so the part minute is dropped toward zero.
		Assert.Equal(-1, keeper.MinutesSince(new DateTime(2026, 5, 1, 12, 1, 30)));
	}
}

public class RegistrationTests {
	[Fact]
	public void FirstStartRegistersAndLaterStartsKeepTheEncryptedId() {
		string folder = Boot.NewSaveFolder();
		string first = Boot.Run(folder, "wait 3");
		// The first start logs the object id it saved; the save keeps a different userId, which
		// DecryptedUserId turns back into that object id.
		string objectId = Regex.Match(first, "NCMB: saved userTable object (\\w+)").Groups[1].Value;
		string userId = SaveFile.Read(folder).userId;
		Assert.NotEqual(string.Empty, objectId);
		Assert.NotEqual(objectId, userId);

		// A second start finds the saved id and does not register again.
		string later = Boot.Run(folder, "wait 3");
		Assert.DoesNotContain("Register new user", later);
		Assert.Contains("Returning user: " + userId, later);
		Assert.Equal(userId, SaveFile.Read(folder).userId);

		Game game = BareGame.At(DateTime.Now);
		game.saveDataManager.saveData.userId = userId;
		Assert.Equal(objectId, game.DecryptedUserId());
	}
}
