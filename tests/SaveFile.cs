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

	public static void Write(string folder, object data) {
		using (FileStream file = File.Create(PathIn(folder))) {
			new BinaryFormatter().Serialize(file, data);
		}
	}
}
