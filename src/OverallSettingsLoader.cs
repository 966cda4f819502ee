/*
 * Loads global tuning values from the "overall" data text into a public Settings object that other
 * code reads directly. HaniwaLoader, for example, reads haniwaCoinUpFactors and coinRewardSpecial
 * from it. settings stays null until Load runs.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class OverallSettingsLoader : Loader {

	[Serializable]
	public class Settings {
		public float attackCoefficient, defenseCoefficient, haniwaWeight, coinCoefficient, coinStepValue, coinRewardMovie, coinRewardRoulette, coinRewardSpecial;
		public List<float> blockWeight;
		public List<int> haniwaCoinUpFactors;
		public int gameTime, videoBonusReqPlays, videoBonusReqTime;
	}
	
	public Settings settings;

	public OverallSettingsLoader(Game game) : base(game) {
		settings = null;
	}
	
	public override void Load () {
		string content = GetData("overall");
		settings = JsonUtility.FromJson<Settings>(content);
	}
}
