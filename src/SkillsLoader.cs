/*
 * Loads skill definitions from the "skills" data text. The getters index the list directly by a
 * zero-based skill number, with no placeholder entry, and Load must run before any getter.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class SkillsLoader : Loader {

	[Serializable]
	class SkillData {
		public List<Skill> skills;
	}
	
	[Serializable]
	class Skill {
		public string name;
		public List<int> unlockLevels;
		public int coolDownTime, useTime, initialValue, levelUpValue;
	}

	SkillData skillData;

	public SkillsLoader (Game game) : base(game) {
		skillData = null;
	}
	
	public override void Load () {
		string content = GetData("skills");
		skillData = JsonUtility.FromJson<SkillData>(content);
	}

//Public Methods

	public int GetSkillCount() {
		return skillData.skills.Count;
	}

	public List<int> GetSkillUnlockLevels(int skill) {
		// Returns the loaded list itself, so a caller that changes it changes the loaded data.
		return skillData.skills[skill].unlockLevels;
	}

	public int GetCoolDownTime(int skill) {
		return skillData.skills[skill].coolDownTime;
	}

	public int GetUseTime(int skill) {
		return skillData.skills[skill].useTime;
	}

	public int GetInitialValue(int skill) {
		return skillData.skills[skill].initialValue;
	}

	public int GetLevelUpValue(int skill) {
		return skillData.skills[skill].levelUpValue;
	}
}
