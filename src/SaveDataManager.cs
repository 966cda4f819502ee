/*
 * Keeps the player's progress in one SaveData object and stores it as a binary file in Unity's
 * persistent data path. The formatter uses a binder that accepts only basic types and the nested
 * savedata types. Load must run first, because saveData starts null. Load either reads the file or
 * builds fresh defaults, then pushes language, music and sound into the game. The remaining
 * methods only change saveData in memory. Nothing in this class calls Save, so changes reach disk
 * only when a caller invokes it.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;

public class SaveDataManager {
    private const int SAVEDATA_VERSION = 25;

    private Game game;
    private string filePath;
    /// <summary>
    /// The binder is attached once here and applies to every Deserialize call in Load.
    /// </summary>
    private BinaryFormatter formatter;

    public SaveData saveData;

    public SaveDataManager(Game game) {
        this.game = game;
        saveData = null;
        formatter = new BinaryFormatter();
        formatter.Binder = new SaveDataBinder();
        // The file name stays fixed, so every Save overwrites the same file that Load reads.
        filePath = Path.Combine(Application.persistentDataPath, "haniwa_save_v1.dat");
    }

    /// <summary>
    /// File.Create replaces any existing file, and the whole saveData object is written in one
    /// pass.
    /// </summary>
    public void Save() {
        using (FileStream file = File.Create(filePath)) {
            formatter.Serialize(file, saveData);
        }
    }

    /// <summary>
    /// Must be called before any member that reads saveData, since the constructor leaves it null.
    /// </summary>
    public void Load() {
        if (File.Exists(filePath)) {
            using (FileStream file = File.Open(filePath, FileMode.Open)) {
                saveData = (SaveData)formatter.Deserialize(file);
            }
        } else {
            // Building a new SaveData also sets game.language to the device language as a side
            // effect.
            Debug.Log("creating blank savedata");
            saveData = new SaveData(game);
        }

        // Unity's JsonUtility serializes the object for the log only; the file itself stays
        // binary.
        string json = JsonUtility.ToJson(saveData);
        Debug.Log("Save data: " + json);

        // Language is stored as an int and cast back to the enum here.
        game.language = (Game.LanguageCodes)saveData.language;
        game.audioPlayer.musicOn = saveData.music;
        game.audioPlayer.soundOn = saveData.sound;
    }

    /// <summary>
    /// Linear search by id; returns the stored count, or 0 for an id that was never collected.
    /// </summary>
    public int HaniwaCollected(int id) {
        foreach (HaniwaData data in saveData.haniwaCollected) {
            if (data.id == id) {
                return data.collected;
            }
        }
        return 0;
    }
    /// <summary>
    /// haniwaGetCount rises on every call, duplicates included. The per-id entry is created with
    /// collected set to 1 on the first call and incremented on later calls.
    /// </summary>
    public void CollectHaniwa(int id) {
        saveData.haniwaGetCount++;
        foreach (HaniwaData data in saveData.haniwaCollected) {
            if (data.id == id) {
                data.collected++;
                return;
            }
        }

        HaniwaData haniwaData = new HaniwaData();
        haniwaData.id = id;
        haniwaData.collected = 1;
        saveData.haniwaCollected.Add(haniwaData);
    }

    /// <summary>
    /// coinGetCount is a running total of coins gained, which ConsumeCoins never lowers. Zero or
    /// negative amounts are logged and ignored.
    /// </summary>
    public void IncreaseCoins(int amount) {
        if (amount > 0) {
            saveData.coins += amount;
            saveData.coinGetCount += amount;
        } else {
            Debug.Log("CANNOT INCREASE ZERO / NEGATIVE COINS");
        }
    }
    /// <summary>
    /// Coins are clamped at 0. With 30 coins, consuming 50 gives -20, which is logged and reset to
    /// 0.
    /// </summary>
    public void ConsumeCoins(int amount) {
        if (amount > 0) {
            saveData.coins -= amount;
            if (saveData.coins < 0) {
                Debug.Log("Oops. Coins was negative: " + saveData.coins);
                saveData.coins = 0;
            }
        } else {
            Debug.Log("CANNOT CONSUME ZERO / NEGATIVE COINS");
        }
    }

    /// <summary>
    /// Credits the reward through IncreaseCoins, so a non-positive reward adds nothing, yet the
    /// bonus state is reset regardless.
    /// </summary>
    public void SawVideoBonus(int coinReward) {
        IncreaseCoins(coinReward);
        Debug.Log("video bonus coin reward: " + coinReward);
        ResetVideoBonus();
    }
    /// <summary>
    /// Stamps the current time from timeKeeper and zeroes the play and ignored counters.
    /// </summary>
    public void ResetVideoBonus() {
        saveData.videoBonus.lastBonusTime = game.timeKeeper.Now;
        saveData.videoBonus.playCount = 0;
        saveData.videoBonus.ignored = 0;
    }

    /// <summary>
    /// Returns true only for a first purchase, which also activates the toy on the roulette; a
    /// repeat purchase is logged and returns false.
    /// </summary>
    public bool PurchaseToy(RouletteItem.Types type) {
        if (saveData.purchasedToys.Contains(type)) {
            Debug.Log("Already purchased Toy [" + RouletteItem.names[(int)type] + "]");
        } else {
            Debug.Log("Purchased Toy [" + RouletteItem.names[(int)type] + "]");
            saveData.purchasedToys.Add(type);
            AddRouletteItem(type);
            return true;
        }
        return false;
    }
    /// <summary>
    /// Adds the type only if it is not already present, so the active list holds no duplicates.
    /// </summary>
    public void AddRouletteItem(RouletteItem.Types type) {
        if (!saveData.activeRouletteItems.Contains(type)) {
            saveData.activeRouletteItems.Add(type);
        }
    }
    public bool RouletteItemIsActive(RouletteItem.Types type) {
        return saveData.activeRouletteItems.Contains(type);
    }
    /// <summary>
    /// Clears the saved wheel angle and speed, and marks the roulette as not ready until
    /// ResetRoulette runs.
    /// </summary>
    public void RouletteFinished() {
        saveData.rouletteAngle = 0;
        saveData.rouletteSpeed = 0;
        saveData.rouletteReady = false;
    }
    /// <summary>
    /// Rebuilds the active list from purchased toys only, so an item added through AddRouletteItem
    /// without a purchase is dropped here.
    /// </summary>
    public void ResetRoulette() {
        saveData.activeRouletteItems.Clear();
        saveData.activeRouletteItems.AddRange(saveData.purchasedToys);
        saveData.rouletteReady = true;
    }

    /// <summary>
    /// Scenes are stored as ints, and each one is recorded once.
    /// </summary>
    public void CompletedTutorial(Tutorial.Scenes scene) {
        if (!saveData.tutorialsCompleted.Contains((int)scene)) {
            saveData.tutorialsCompleted.Add((int)scene);
        }
    }
    public bool TutorialIsCompleted(Tutorial.Scenes scene) {
        return saveData.tutorialsCompleted.Contains((int)scene);
    }

    /// <summary>
    /// skill indexes into a four-entry list in fresh save data; an index outside it throws from the
    /// List indexer. Any level above 1 resets that skill's ready time to timeKeeper.Default.
    /// </summary>
    public void SetSkillLevel(int skill, int level) {
        saveData.skillLevels[skill] = level;

        if (level > 1) {
            saveData.skillReadyDateTimes[skill] = game.timeKeeper.Default;
        }
    }

    public void SetLanguage(Game.LanguageCodes language) {
        saveData.language = (int)language;
    }
    public void SetUserId(string id) {
        saveData.userId = id;
    }

    // Only lets the savedata types through when reading the save file.
    private class SaveDataBinder : SerializationBinder {
        /// <summary>
        /// Resolves the assembly-qualified name. A type that cannot be resolved, or is not allowed,
        /// aborts deserialization with a SerializationException.
        /// </summary>
        public override System.Type BindToType(string assemblyName, string typeName) {
            System.Type type = System.Type.GetType(typeName + ", " + assemblyName);
            if (type == null || !IsAllowed(type)) {
                throw new SerializationException("Unexpected type in savedata: " + typeName);
            }
            return type;
        }

        /// <summary>
        /// Arrays and List&lt;T&gt; are judged by their element type. Otherwise the allowed types
        /// are primitives, enums, string, DateTime, TimeSpan and any type nested in
        /// SaveDataManager.
        /// </summary>
        private static bool IsAllowed(System.Type type) {
            if (type.IsArray) {
                return IsAllowed(type.GetElementType());
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) {
                return IsAllowed(type.GetGenericArguments()[0]);
            }
            return type.IsPrimitive || type.IsEnum || type == typeof(string)
                || type == typeof(System.DateTime) || type == typeof(System.TimeSpan)
                || type.DeclaringType == typeof(SaveDataManager);
        }
    }

    /// <summary>
    /// Every field here is persisted, so the type of any new field must pass IsAllowed or loading
    /// will throw.
    /// </summary>
    [System.Serializable]
    public class SaveData {
        public string userId;
        public List<HaniwaData> haniwaCollected;
        public List<int> haniwaSeen;
        public List<int> skillLevels;
        public List<System.DateTime> skillReadyDateTimes;
        public List<int> tutorialsCompleted;
        public List<int> extraList;
        public VideoBonus videoBonus;
        public List<RouletteItem.Types> purchasedToys;
        public List<RouletteItem.Types> activeRouletteItems;
        public System.DateTime lastNewDayCheck;
        public System.DateTime lastAppClose;
        /// <summary>
        /// The local time zone offset, captured when the save was created; Server adds it to the
        /// time it fetches.
        /// </summary>
        public System.TimeSpan UtcOffset;
        public ExtraData extraData;
        public long coins;
        public long coinGetCount;
        public int playerLevel;
        public int currentArea;
        public int stratumRecord;
        public int language;
        public int plays;
        public int areaPlays;
        public int videoViews;
        public int digCount;
        public int blockCrushedCount;
        public int haniwaGetCount;
        public int todaysVideoViews;
        public int todaysGameStartups;
        public int todaysPlays;
        public int extra1;
        public int extra2;
        public int extra3;
        public int extra4;
        public int extra5;
        public bool sound;
        public bool music;
        public bool reviewRequested;
        public bool rouletteReady;
        public bool iosNotificationsChecked;
        public float rouletteAngle;
        public float rouletteSpeed;
        public float extra1f;
        public float extra2f;
        public float extra3f;

        /// <summary>
        /// Besides setting defaults, this sets game.language to the device language before storing
        /// it as an int.
        /// </summary>
        public SaveData(Game game) {
            userId = string.Empty;
            haniwaCollected = new List<HaniwaData>();
            haniwaSeen = new List<int>();
            tutorialsCompleted = new List<int>();

            coins = 0;
            playerLevel = 1;
            currentArea = 1;
            stratumRecord = 1;
            plays = 0;
            areaPlays = 0;
            videoViews = 0;
            todaysVideoViews = 0;
            todaysGameStartups = 0;
            todaysPlays = 0;
            digCount = 0;
            blockCrushedCount = 0;

            haniwaGetCount = 0;
            coinGetCount = 0;

            game.language = game.deviceLanguage;
            language = (int)game.language;
            sound = true;
            music = true;
            reviewRequested = false;
            iosNotificationsChecked = false;

            rouletteReady = false;
            rouletteAngle = 0;
            rouletteSpeed = 0;

            // Four skills start at level 0 with matching ready times, and SetSkillLevel indexes
            // into both lists.
            skillLevels = new List<int>() { 0, 0, 0, 0 };
            skillReadyDateTimes = new List<System.DateTime>() { game.timeKeeper.Default, game.timeKeeper.Default, game.timeKeeper.Default, game.timeKeeper.Default };

            videoBonus = new VideoBonus(game.timeKeeper.Default);
            purchasedToys = new List<RouletteItem.Types>();
            activeRouletteItems = new List<RouletteItem.Types>();
            lastNewDayCheck = game.timeKeeper.Default;
            lastAppClose = game.timeKeeper.Default;

            var zone = System.TimeZone.CurrentTimeZone;
            UtcOffset = zone.GetUtcOffset(System.DateTime.Now);

            extraData = null;
            extra1 = 0;
            extra2 = 0;
            extra3 = 0;
            extra4 = 0;
            extra5 = 0;
            extra1f = 0f;
            extra2f = 0f;
            extra3f = 0f;
            extraList = new List<int>();
        }
    }

    [System.Serializable]
    public class HaniwaData {
        public int id;
        public int collected;

        public HaniwaData() {}
    }

    [System.Serializable]
    public class VideoBonus {
        public System.DateTime lastBonusTime;
        public int playCount;
        public int ignored;

        public VideoBonus(System.DateTime time) {
            lastBonusTime = time;
            playCount = 0;
            ignored = 0;
        }
    }

    [System.Serializable]
    public class ExtraData {}
}
