/*
 * Holds the game-wide state and services. The constructor builds the data loaders, loads save
 * data, requests the server time, connects the TapjoyAgent, creates the tutorial, resource, GIF
 * and UI helpers, and opens the Loading room. Update sends the mouse button to the sub UI when one
 * is open and to the main UI otherwise, then updates the current room unless paused. Level, coins,
 * area and user id are read from the save data through properties. The class also derives level-up
 * costs, coin rewards and area unlock checks, and registers the user with NCMB, storing an
 * encrypted object id.
 */
using System;
using System.Text;
using System.Collections.Generic;
using NCMB;
 

public class Game {

	public enum LanguageCodes { Japanese, English, Korean, TraditionalChinese, SimplifiedChinese };

	public const bool RELEASE_VERSION = true;
	public const int MAX_PLAYER_LEVEL = 999;
	public const int MAX_AREAS = 8;
	public const int MAX_COIN_BONUS = 450000000;

	/// <summary>
	/// Key and IV for the AES encryption of the stored user id; RegisterUser and DecryptedUserId
	/// must use the same pair.
	/// </summary>
	const string USER_ID_ENCRYPT_KEY = "YOUR_USER_ID_ENCRYPT_KEY";
	const string USER_ID_ENCRYPT_IV = "YOUR_USER_ID_ENCRYPT_IV";

	public Main main;
	public Room currentRoom;
	public Room previousRoom;

	public GifRecorder gifRecorder;
	public bool paused;

	public UI ui;
	public AudioPlayer audioPlayer;

	public LanguageCodes language = LanguageCodes.English;
	public LanguageCodes deviceLanguage = LanguageCodes.English;
	public TextLoader textLoader;
	public OverallSettingsLoader overallSettingsLoader;
	public StageLoader stageLoader;
	public HaniwaLoader haniwaLoader;
	public HaniwaAppearanceLoader haniwaAppearanceLoader;
	public SkillsLoader skillsLoader;
	public TimeKeeper timeKeeper;
	public SaveDataManager saveDataManager;

	public TapjoyAgent tapjoyAgent;

	public Server server;

	public Tutorial tutorial;

	public ResourceLoader resourceLoader;

	public List<string> fileNames;
	public List<string> fileData;

    public int PlayerLevel {
        get { return saveDataManager.saveData.playerLevel; }
        set { saveDataManager.saveData.playerLevel = value; }
    }
    public long Coins {
        get { return saveDataManager.saveData.coins; }
        // The setter is empty, so Coins is read-only here and the balance lives only in save data.
        private set { }
    }
    public int CurrentArea {
        get { return saveDataManager.saveData.currentArea; }
        set { saveDataManager.saveData.currentArea = value; }
    }
    public System.DateTime VideoBonusLastBonusTime { get { return saveDataManager.saveData.videoBonus.lastBonusTime; } }
    public int VideoBonusPlayCount
    {
        get { return saveDataManager.saveData.videoBonus.playCount; }
        set { saveDataManager.saveData.videoBonus.playCount = value; }
    }
    public string UserId {
        get { return saveDataManager.saveData.userId; }
        private set { }
    }

	public bool skillButtonPressing;

	public Game(Main main) {
		this.main = main;

		NCMBSettings.ApplicationKey = "YOUR_NCMB_APPLICATION_KEY";
		NCMBSettings.ClientKey = "YOUR_NCMB_CLIENT_KEY";

		deviceLanguage = GetDeviceLanguage();

		audioPlayer = UnityEngine.GameObject.Find("Audio").GetComponent<AudioPlayer>();

		fileNames = new List<string>();
		fileData = new List<string>();
		// File names are listed before the loaders that take this Game are built.
		fileNames.Add("horuhoru_text");
		fileNames.Add("overall");
		fileNames.Add("stage");
		fileNames.Add("haniwa");
		fileNames.Add("haniwa_appearance");
		fileNames.Add("skills");

		textLoader = new TextLoader(this);
		overallSettingsLoader = new OverallSettingsLoader(this);
		stageLoader = new StageLoader(this);
		haniwaLoader = new HaniwaLoader(this);
		haniwaAppearanceLoader = new HaniwaAppearanceLoader(this);
		skillsLoader = new SkillsLoader(this);
		timeKeeper = new TimeKeeper(this);

		server = new Server(this);

		saveDataManager = new SaveDataManager(this);
		// The startup counter is raised after Load, so it adds to the stored count instead of
		// being overwritten by it.
		saveDataManager.Load();
		saveDataManager.saveData.todaysGameStartups++;

		server.GetTime();

		tapjoyAgent = new TapjoyAgent(this);
		tapjoyAgent.Connect();

		tutorial = new Tutorial(this);

		resourceLoader = new ResourceLoader(this);

		gifRecorder = new GifRecorder(this);

		paused = false;
		ui = new UI(main, this);

		// The game opens in the Loading room, which is also recorded as the previous room.
		currentRoom = new Loading(this);
		previousRoom = currentRoom;

		skillButtonPressing = false;
	}

	public void Update() {
		server.Update();

		// An open sub UI takes all updates and input; the main UI is then neither updated nor
		// pressed.
		if (ui.sub != null) {
			ui.sub.Update();
			if (UnityEngine.Input.GetMouseButtonDown(0)) {
				ui.sub.Pressed(UnityEngine.Input.mousePosition.x, UnityEngine.Input.mousePosition.y);
			} else if (UnityEngine.Input.GetMouseButtonUp(0)) {
				ui.sub.Released(UnityEngine.Input.mousePosition.x, UnityEngine.Input.mousePosition.y);
			}
		} else {
			ui.Update();
			if (UnityEngine.Input.GetMouseButtonDown(0)) {
				ui.Pressed(UnityEngine.Input.mousePosition.x, UnityEngine.Input.mousePosition.y);
			} else if (UnityEngine.Input.GetMouseButtonUp(0)) {
				ui.Released(UnityEngine.Input.mousePosition.x, UnityEngine.Input.mousePosition.y);
			}
		}

		// Pausing stops only the room; the UI and server still update.
		if (!paused) {
			currentRoom.Update();
		}
	}

	public void Pause(bool pause) {
		paused = pause;
		currentRoom.Pause(paused);
	}

	public void PauseStage() {
		if (paused) {
			return;
		}
		if (currentRoom is Stage) {
			Stage stage = (Stage)currentRoom;
			// The pause menu opens only in stages past area 0, outside the tutorial, and only when
			// no sub UI is already open.
			if (stage.area > 0 && !tutorial.HasStarted()) {
				if (ui.sub == null) {
					ui.CreateSubUI("pause");
					ui.sub.Load("ui_stage_paused", true);
					Pause(true);
				}
			}
		}
	}

	public Room GoToRoom(Room nextRoom) {
		// The old room is destroyed before the switch; previousRoom is not changed here.
		currentRoom.Destroy();
		currentRoom = nextRoom;

		return nextRoom;
	}

	/// <summary>
	/// Moves a shown coin count toward the real balance by a tenth of the gap plus one per call,
	/// never overshooting. From 0 toward 1,000 it shows 101, then 191. A display at or above the
	/// balance is returned unchanged and the label is left alone.
	/// </summary>
	public long CountCoins(long display) {
		if (display < Coins) {
			display += (Coins - display) / 10;
			display++;
			if (display > Coins) {
				display = Coins;
			}
			ui.UpdateText("coins", string.Format("{0:n0}", display));
		}
		return display;
	}

	/// <summary>
	/// The cost grows 8% per level from 100 and is rounded to two significant digits. At level 30,
	/// 100*1.08^29 floors to 931, which becomes 930. From about level 220 the cost passes the int
	/// range, so it is held at int.MaxValue, which rounds to 2,100,000,000.
	/// </summary>
	public int GetLevelUpCost() {
		int cost = (int)System.Math.Min(UnityEngine.Mathf.Floor(100 * UnityEngine.Mathf.Pow(1.08f, PlayerLevel - 1)), int.MaxValue);
		// digitNum counts decimal digits and baseD keeps two significant ones. At level 5 the cost
		// 136 has 3 digits, so baseD is 10, and 13.6 rounds to 14, giving 140.
		float digitNum = UnityEngine.Mathf.Floor(UnityEngine.Mathf.Log10(cost) + 1);
		float baseD = UnityEngine.Mathf.Pow(10, digitNum - 2);
		cost = (int)(UnityEngine.Mathf.Round(cost / baseD) * baseD);
		return cost;
	}

	public bool GetNextAreaUnlockable(bool requireCoins = true) {
		// The next area is capped at MAX_AREAS; the check below still returns false once the last
		// area is reached.
		int nextArea = UnityEngine.Mathf.Min(CurrentArea + 1, MAX_AREAS);
		int haniwa0 = stageLoader.GetUnlockReqHaniwa(nextArea, 0);
		int haniwa1 = stageLoader.GetUnlockReqHaniwa(nextArea, 1);
		int required0 = stageLoader.GetUnlockReqAmount(nextArea, 0);
		int required1 = stageLoader.GetUnlockReqAmount(nextArea, 1);
		// Counts are capped at the requirement, so equality means each of the two haniwa
		// requirements is met.
		int has0 = UnityEngine.Mathf.Min(saveDataManager.HaniwaCollected(haniwa0), required0);
		int has1 = UnityEngine.Mathf.Min(saveDataManager.HaniwaCollected(haniwa1), required1);

		if (CurrentArea >= MAX_AREAS) {
			return false;
		}
		bool unlockable = has0 == required0 && has1 == required1;
		if (requireCoins) {
			// With requireCoins, the next area's unlock cost must also be affordable.
			return unlockable && Coins >= stageLoader.GetUnlockCost(nextArea);
		}

		return unlockable;
	}

	/// <summary>
	/// The base is the level-up cost capped at MAX_COIN_BONUS (450,000,000), then scaled
	/// and rounded up.
	/// </summary>
	public int GetCoinReward(float coefficient) {
		// With a level-up cost of 930 and a coefficient of 1.5, the reward is 1,395.
		int reward = UnityEngine.Mathf.CeilToInt(UnityEngine.Mathf.Min(GetLevelUpCost(), MAX_COIN_BONUS) * coefficient);
		UnityEngine.Debug.Log("coin reward: " + reward);
		return reward;
	}

	LanguageCodes GetDeviceLanguage() {
		switch (UnityEngine.Application.systemLanguage) {
			case UnityEngine.SystemLanguage.Japanese:
				return LanguageCodes.Japanese;
			case UnityEngine.SystemLanguage.Korean:
				return LanguageCodes.Korean;
			// Generic Chinese maps to Simplified, and any language not listed falls back to
			// English.
			case UnityEngine.SystemLanguage.Chinese:
				return LanguageCodes.SimplifiedChinese;
			case UnityEngine.SystemLanguage.ChineseSimplified:
				return LanguageCodes.SimplifiedChinese;
			case UnityEngine.SystemLanguage.ChineseTraditional:
				return LanguageCodes.TraditionalChinese;
			default:
				return LanguageCodes.English;
		}
	}

    public void RegisterUser() {
        UnityEngine.Debug.Log("Register new user");
        // Device code saved with the user: 1 for Android, 2 for iPhone and 0 for anything else.
        int platform = 0;
        switch (UnityEngine.Application.platform) {
            case UnityEngine.RuntimePlatform.Android: {
                platform = 1;
                break;
            }
            case UnityEngine.RuntimePlatform.IPhonePlayer: {
                platform = 2;
                break;
            }
        }
        NCMBObject obj = new NCMBObject("userTable");
        obj.Add("appVersion", UnityEngine.Application.version);
        obj.Add("device", platform);
        obj.Add("systemInfo", UnityEngine.SystemInfo.operatingSystem);
        // SaveAsync reports back later; on failure only a log line is written and no user id is
        // stored.
        obj.SaveAsync((NCMBException e) => {
            if (e != null) {
                UnityEngine.Debug.Log("NCMB: Error registering user. " + e.Message);
            } else {
                // The id is stored only if none was saved in the meantime. It is the new object's
                // id, encrypted with the class key and IV, and the save data is written straight
                // away.
                if (UserId.Equals(string.Empty)) {
                    string encryptedUser = Weltall.Aes.EncryptToString(Encoding.UTF8.GetBytes(obj.ObjectId), USER_ID_ENCRYPT_KEY, USER_ID_ENCRYPT_IV);
                    saveDataManager.SetUserId(encryptedUser);
                    saveDataManager.Save();
                } else {
                    UnityEngine.Debug.Log("User was already registered");
                }
            }
        });
    }

    /// <summary>
    /// Reverses the encryption done in RegisterUser, using the same key and IV.
    /// </summary>
    public string DecryptedUserId()
    {
        return Weltall.Aes.DecryptToString(UserId, USER_ID_ENCRYPT_KEY, USER_ID_ENCRYPT_IV);
    }

}
