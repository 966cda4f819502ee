using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

/// <summary>Reads and writes the save file in a save folder as the game does.</summary>
public static class SaveFile {
	public static string PathIn(string folder) { return Path.Combine(folder, "haniwa_save_v1.dat"); }

	public static SaveDataManager.SaveData Read(string folder) {
		using (FileStream file = File.OpenRead(PathIn(folder))) {
			return (SaveDataManager.SaveData)new BinaryFormatter().Deserialize(file);
		}
	}

	/// <summary>The save folder of a first start, its save changed as the test needs.</summary>
	public static string Made(System.Action<SaveDataManager.SaveData> change) {
		string folder = Boot.NewSaveFolder();
		Boot.Run(folder, "wait 3");
		SaveDataManager.SaveData data = Read(folder);
		change(data);
		Write(folder, data);
		return folder;
	}

	/// <summary>Every tutorial done, so the title opens on its own.</summary>
	public static void AllTutorialsDone(SaveDataManager.SaveData data) {
		foreach (Tutorial.Scenes scene in System.Enum.GetValues(typeof(Tutorial.Scenes))) data.tutorialsCompleted.Add((int)scene);
	}

	public static void Write(string folder, object data) {
		using (FileStream file = File.Create(PathIn(folder))) {
			new BinaryFormatter().Serialize(file, data);
		}
	}
}
