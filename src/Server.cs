/*
 * Keeps a running clock seeded from a remote time endpoint. GetTime sends a request with an API
 * key header and runs a coroutine on game.main. That coroutine parses the reply, shifts it by the
 * saved UTC offset and sets online. Update advances the clock by one second every 30 calls and
 * fetches again after more than 300 of those seconds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public class Server {
    private static string URL = Environment.GetEnvironmentVariable("SERVER_TIME_URL") ?? "https://api.example/prod/casual/getservertime";
    private static string API_KEY = "YOUR_API_KEY";

    //JSON returned from API
    [Serializable]
    private class TimeObject {
        public int statusCode;
        public TimeObjectBody body;
    }
    [Serializable]
    private class TimeObjectBody {
        public string serverTime;
    }

    private Game game;
    private int t;
    private int secs;
    public DateTime time;
    public bool online;

    public Server(Game game) {
        this.game = game;
        time = game.timeKeeper.Default;
        online = false;
        t = 0;
        secs = 0;
    }
    public void GetTime(Action action = null) {
        // online stays false until a successful reply arrives.
        online = false;
        secs = 0;
        Dictionary<string, string> headers = new Dictionary<string, string>();
        headers.Add("x-api-key", API_KEY);
        WWW request = new WWW (URL, null, headers);
        game.main.StartCoroutine(GetTime_(request, action: action));
    }
    /// <summary>
    /// Waits for the response. On a status of 200 it keeps the first 16 characters, which is the
    /// length of the yyyy-MM-dd HH:mm pattern once T becomes a space, so seconds and any zone
    /// suffix are dropped. Otherwise online stays false and time keeps its previous value. The
    /// action runs in either case.
    /// </summary>
    private IEnumerator GetTime_(WWW request, Action action) {
        yield return request;

        Debug.Log("Server Time json: " + request.text);
        Server.TimeObject timeObj = JsonUtility.FromJson<TimeObject>(request.text);
        if (timeObj != null && timeObj.statusCode == 200) {
            timeObj.body.serverTime = timeObj.body.serverTime.Substring(0, 16);
            timeObj.body.serverTime = timeObj.body.serverTime.Replace("T", " ");

            DateTime.TryParseExact(timeObj.body.serverTime, "yyyy-MM-dd HH:mm", null, System.Globalization.DateTimeStyles.None, out time);
            Debug.Log("Server Time: " + time);

            //apply timezone offset
            time = time.AddMinutes(game.saveDataManager.saveData.UtcOffset.TotalMinutes);
            Debug.Log("Local Time: " + time);

            online = true;
        }

        Debug.Log("~~~~~~~~~~");

        if (action != null)
            action();
    }
    public void Update() {
        t++;
        if (t == 30) {
            t = 0;
            time = time.AddSeconds(1);
            secs++;
            if (secs > 300) {
                //refresh timer every 5 minutes, without pausing the game
                secs = 0;
                GetTime();
            }
        }
    }
}
