/*
 * Loads haniwa definitions from the "haniwa" data text with JsonUtility and answers lookups by id,
 * reward, name, order and special-spawn status. Load inserts a null at index 0, so every getter
 * uses the id directly as the list index and loops skip that null. Load must run before any
 * getter, because the data stays null until then. Reward and special queries read the game's
 * overall settings, player level and time keeper, so those must be ready when they are called.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class HaniwaLoader : Loader {

	[Serializable]
	class HaniwaData {
		public List<Haniwa> haniwas;
	}
	
	[Serializable]
	class Haniwa {
		public int id, order, price;
		public string nameID, descriptionID;
		public SpecialSettings special;
		public List<int> coinUpLevels;
	}

	[Serializable]
	class SpecialSettings {
		public int unlockArea, unlockStratum;
		public float weight;
		public string timeStart, timeEnd;

	}

	HaniwaData haniwaData;

	public HaniwaLoader (Game game) : base(game) {
		haniwaData = null;
	}
	
	public override void Load() {
		string content = GetData("haniwa");
		haniwaData = JsonUtility.FromJson<HaniwaData>(content);
		// After this insert the entry at position n serves id n, and GetHaniwaCount subtracts one
		// to leave the placeholder out.
		haniwaData.haniwas.Insert(0, null);
	}

//Public Methods

	public int GetHaniwaReward(int id, int forceCoinUpLevel = -1) {
		Haniwa haniwa = haniwaData.haniwas[id];
		// A zero price skips all coin-up logic, and the reward comes from the game's special coin
		// reward setting instead.
		if (haniwa.price == 0){
			return game.GetCoinReward(game.overallSettingsLoader.settings.coinRewardSpecial);
		}
		// The default -1 derives the level from the player level. Forcing 0 falls through to the
		// plain price, and n > 0 uses factor n-1; for example, price 10, force 2 and factors [2,3]
		// give 30.
		if (forceCoinUpLevel >= 0){
			if (forceCoinUpLevel > 0){
				return haniwa.price * game.overallSettingsLoader.settings.haniwaCoinUpFactors[forceCoinUpLevel - 1];
			}
		} else {
			// Scans thresholds from highest to lowest, so the first one the player level reaches
			// picks the factor at the same index. For example, with levels [5,10] and player level
			// 7, index 1 fails and index 0 gives price*factors[0]; below 5 falls through to the
			// plain price.
			for (int i = haniwa.coinUpLevels.Count - 1; i >= 0; i--){
				if (game.PlayerLevel >= haniwa.coinUpLevels[i]){
					return haniwa.price * game.overallSettingsLoader.settings.haniwaCoinUpFactors[i];
				}
			}
		}
		return haniwa.price;
	}

	public string GetHaniwaName(int id) {
		return haniwaData.haniwas[id].nameID;
	}

	/// <summary>
	/// Selection sort on order: each pass takes the remaining entry with the smallest order, and
	/// the strict &lt; gives ties to the earlier entry. It returns ids, expects at least one loaded
	/// entry since the first seeds selectedHaniwa, and costs O(n²).
	/// </summary>
	public List<int> GetHaniwasOrdered() {
		List<Haniwa> haniwas = new List<Haniwa>();
		foreach (Haniwa haniwa in haniwaData.haniwas) {
			if (haniwa != null) {
				haniwas.Add(haniwa);
			}
		}
		List<int> ids = new List<int>();
		int min;
		Haniwa selectedHaniwa = haniwas[0];
		while (haniwas.Count > 0) {
			min = int.MaxValue;
			foreach(Haniwa haniwa in haniwas) {
				if (haniwa.order < min) {
					min = haniwa.order;
					selectedHaniwa = haniwa;
				}
			}
			haniwas.Remove(selectedHaniwa);
			ids.Add(selectedHaniwa.id);
		}
		return ids;
	}

	public int GetHaniwaCount() {
		return haniwaData.haniwas.Count - 1;
	}

	/// <summary>
	/// An entry qualifies if it is special, its unlock area and stratum are at or below the given
	/// indices, and the current time lies in its HH:mm window. forceGet bypasses only the time
	/// check.
	/// </summary>
	public List<int> GetSpecialHaniwas(int areaIndex, int stratumIndex, bool forceGet = false) {
		List<int> specialHaniwas = new List<int>();
		DateTime start, end;
		foreach (Haniwa haniwa in haniwaData.haniwas){
			if (haniwa != null && SpecialHaniwa(haniwa.id) && haniwa.special.unlockArea <= areaIndex && haniwa.special.unlockStratum <= stratumIndex) {
				start = game.timeKeeper.Parse("HH:mm", haniwa.special.timeStart);
				end = game.timeKeeper.Parse("HH:mm", haniwa.special.timeEnd);
				if (game.timeKeeper.BetweenTimes(start, end) || forceGet){
					specialHaniwas.Add(haniwa.id);
				}
			}
		}
		return specialHaniwas;
	}

	/// <summary>
	/// Applies the same filter and loop order as GetSpecialHaniwas without forceGet, so the two
	/// lists line up index by index.
	/// </summary>
	public List<float> GetSpecialHaniwaWeights(int areaIndex, int stratumIndex) {
		List<float> weights = new List<float>();
		DateTime start, end;
		foreach (Haniwa haniwa in haniwaData.haniwas){
			if (haniwa != null && SpecialHaniwa(haniwa.id) && haniwa.special.unlockArea <= areaIndex && haniwa.special.unlockStratum <= stratumIndex) {
				start = game.timeKeeper.Parse("HH:mm", haniwa.special.timeStart);
				end = game.timeKeeper.Parse("HH:mm", haniwa.special.timeEnd);
				if (game.timeKeeper.BetweenTimes(start, end)){
					weights.Add(haniwa.special.weight);
				}
			}
		}
		return weights;
	}

	public float GetSpecialHaniwaWeight(int id) {
		return haniwaData.haniwas[id].special.weight;
	}

	/// <summary>
	/// A nonzero unlockArea is what marks an entry as special, so unlockArea 0 can never unlock
	/// specially.
	/// </summary>
	public bool SpecialHaniwa(int id) {
		return haniwaData.haniwas[id].special.unlockArea != 0;
	}

	public List<int> GetHaniwaCoinUpLevels(int id){
		return haniwaData.haniwas[id].coinUpLevels;
	}

}
