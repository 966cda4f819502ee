/*
 * Gives the game a single clock taken from game.server.time, so all times here come from the
 * server rather than the device. On top of it, the class compares times and measures spans, turns
 * a time-of-day string into today at that time, and decides on each call whether a new day has
 * begun since the last check.
 */
using System;
using System.Globalization;

public class TimeKeeper {
  private Game game;

  public TimeKeeper(Game game) {
    this.game = game;
  }

  public DateTime Default {
    get { return new DateTime(2000, 1, 1, 0, 0, 0, DateTimeKind.Utc); }
  }

  public DateTime Now {
    get {
      return game.server.time;
    }
  }

  public DateTime Today {
    get { return game.server.time.Date; }
  }

  public bool BetweenTimes(DateTime start, DateTime end) {
    return DateTime.Compare(Now, start) > 0 && DateTime.Compare(Now, end) < 0;
  }

  public int MinutesSince(DateTime time) {
    return (int)(Now - time).TotalMinutes;
  }

  public int SecondsUntil(DateTime time) {
    return (int)(time - Now).TotalSeconds;
  }

  public DateTime Parse(string format, string timeStr) {
    DateTime time = Default;
    // On a failed parse the out value is DateTime.MinValue, so the result is today at midnight.
    DateTime.TryParseExact(timeStr, format, null, DateTimeStyles.None, out time);
    return Today.Date.Add(time.TimeOfDay);
  }

  public bool NewDay() {
    if (!game.server.online) {
      return false;
    }

    // Both times shift back 3 hours, so days roll over at 03:00 rather than midnight; offline
    // calls change nothing.
    DateTime prevCheck = game.saveDataManager.saveData.lastNewDayCheck.AddHours(-3);
    DateTime currTime = Now.AddHours(-3);
    bool isNewDay = (prevCheck.DayOfYear != currTime.DayOfYear) || (prevCheck.Year != currTime.Year);

    game.saveDataManager.saveData.lastNewDayCheck = Now;
    if (!isNewDay) {
      game.saveDataManager.Save();
    }
    return isNewDay;
  }
}
