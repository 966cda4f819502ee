/*
 * Routes the game's analytics and ad placement calls to the TapjoyUnity SDK and echoes each one to
 * the Unity log. The constructor subscribes to the static placement events, so
 * HandlePlacementContentReady shows a placement as soon as its content becomes ready. The cohort
 * setters turn save-data counts into fixed bucket labels in cohort slots 1 to 5.
 */
using UnityEngine;

public class TapjoyAgent {
  Game game;

  public TapjoyAgent(Game game) {
    this.game = game;

    // The handlers are added to static events, so each new agent adds another set.
    TapjoyUnity.TJPlacement.OnRequestSuccess += HandlePlacementRequestSuccess;
    TapjoyUnity.TJPlacement.OnRequestFailure += HandlePlacementRequestFailure;
    TapjoyUnity.TJPlacement.OnContentReady += HandlePlacementContentReady;
  }

  public void Connect() {
    // Skips the call when already connected.
    if (!TapjoyUnity.Tapjoy.IsConnected) {
      TapjoyUnity.Tapjoy.Connect();
      Debug.Log("Connecting w/ Tapjoy...");
    }
  }

  public void RequestPlacement(string code) {
    // A new placement is created for each request; it is displayed later by
    // HandlePlacementContentReady.
    TapjoyUnity.TJPlacement placement = TapjoyUnity.TJPlacement.CreatePlacement(code);
    placement.RequestContent();
    Debug.Log("TapJoy: requested placement " + code);
  }

  private void HandlePlacementRequestSuccess(TapjoyUnity.TJPlacement placement) {
    Debug.Log("TapJoy: Placement Request OK");
  }

  private void HandlePlacementRequestFailure(TapjoyUnity.TJPlacement placement, string error) {
    Debug.Log("TapJoy: " + error);
  }

  private void HandlePlacementContentReady(TapjoyUnity.TJPlacement placement) {
    // Shows the content only if the placement still reports it ready.
    if (placement.IsContentReady()) {
      Debug.Log("TapJoy: Show Placement");
      placement.ShowContent();
    } else {
      Debug.Log("TapJoy: Could not show placement");
    }
  }

  public void TrackEvent(string category, string name, long value) {
    TapjoyUnity.Tapjoy.TrackEvent(category, name, value);
    Debug.Log("Tapjoy Event " + category + ", " + name + ", " + value);
  }

  /// <summary>
  /// Overload taking up to two parameters and a value; CoinStack passes the value by name.
  /// </summary>
  public void TrackEvent(string category, string name, string param1, string param2 = null, long value = 0) {
    TapjoyUnity.Tapjoy.TrackEvent(category, name, param1, param2, value);
    Debug.Log("Tapjoy Event " + category + ", " + name + ", [" + param1 + ", " + param2 + "], " + value);
  }

  public void SetUserLevel() {
    TapjoyUnity.Tapjoy.SetUserLevel(game.PlayerLevel);
    Debug.Log("Tapjoy Set User Level: " + game.PlayerLevel);
  }

  public void SetCohortArea(int area) {
    // Buckets the area: 1 or less gives 1, then 2-3, 4-5 and 6-7, and above 7 gives 8+, so area 6
    // gives 6-7.
    string num = "1";
    if (area > 7) {
      num = "8+";
    } else if (area > 5) {
      num = "6-7";
    } else if (area > 3) {
      num = "4-5";
    } else if (area > 1) {
      num = "2-3";
    }
    TapjoyUnity.Tapjoy.SetUserCohortVariable(1, num);
    Debug.Log("Tapjoy Cohort 1: " + num);
  }

  public void SetCohortVideoViews() {
    int views = game.saveDataManager.saveData.videoViews;
    // Zero or fewer views give 0; 10 views give 1-10, 11 give 11-20, and above 30 give 31+.
    string num = "0";
    if (views > 30) {
      num = "31+";
    } else if (views > 20) {
      num = "21-30";
    } else if (views > 10) {
      num = "11-20";
    } else if (views > 0) {
      num = "1-10";
    }
    TapjoyUnity.Tapjoy.SetUserCohortVariable(2, num);
    Debug.Log("Tapjoy Cohort 2: " + num);
  }

  public void SetCohortTodaysVideoViews() {
    int views = game.saveDataManager.saveData.todaysVideoViews;
    // Today's views: 1 gives 1, 2 or 3 give 2-3, and 4 or more give 4+.
    string num = "0";
    if (views > 3) {
      num = "4+";
    } else if (views > 1) {
      num = "2-3";
    } else if (views > 0) {
      num = "1";
    }
    TapjoyUnity.Tapjoy.SetUserCohortVariable(3, num);
    Debug.Log("Tapjoy Cohort 3: " + num);
  }

  public void SetCohortTodaysStartups() {
    int startups = game.saveDataManager.saveData.todaysGameStartups;
    // Today's startups: 1 or fewer give 1, 2 gives 2, and 3 or more give 3+.
    string num = "1";
    if (startups > 2) {
      num = "3+";
    } else if (startups > 1) {
      num = "2";
    }
    TapjoyUnity.Tapjoy.SetUserCohortVariable(4, num);
    Debug.Log("Tapjoy Cohort 4: " + num);
  }

  public void SetCohortTodaysPlays() {
    int plays = game.saveDataManager.saveData.todaysPlays;
    string num = "1";
    // Unlike the other thresholds, the top one here is inclusive: 16 gives 16+, 11 to 15 give
    // 11-15, and 1 or fewer give 1.
    if (plays >= 16) {
      num = "16+";
    } else if (plays > 10) {
      num = "11-15";
    } else if (plays > 5) {
      num = "6-10";
    } else if (plays > 1) {
      num = "2-5";
    }
    TapjoyUnity.Tapjoy.SetUserCohortVariable(5, num);
    Debug.Log("Tapjoy Cohort 5: " + num);
  }

  public void TrackPurchase(string productId, string currencyCode, double productPrice) {
    TapjoyUnity.Tapjoy.TrackPurchase(productId, currencyCode, productPrice, null);
  }
}
