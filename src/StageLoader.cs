/*
 * Loads area definitions from the "stage" data text. Each area has stage-pattern weights and space
 * bounds, per-block life and defense lists, strata with rows and space weights, and unlock
 * requirements. The getters index areas by zero-based areaIndex and nested lists by a second
 * index, without range checks. Load must run before any getter.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class StageLoader : Loader {

	[Serializable]
	class StageData {
		public List<Area> areas;
	}

	[Serializable]
	class Area {
		public int id, stagePatternSpaceMin, stagePatternSpaceMax, unlockCost;
		public List<float> stagePatternWeights;
		public float blockLife;
		public List<float> blockDefense, blockBaseLife;
		public List<Stratum> strata;
		/// <summary>
		/// Both lists are read with the same num, so entry num in each forms one unlock
		/// requirement.
		/// </summary>
		public List<int> unlockReqHaniwas, unlockReqAmounts;
	}
	
	[Serializable]
	class Stratum {
		public int rows;
		public float spaceWeight;
	}
	
	StageData stageData;

	public StageLoader (Game game) : base(game) {
		stageData = null;
	}
	
	public override void Load() {
		string content = GetData("stage");
		stageData = JsonUtility.FromJson<StageData>(content);
	}

	/// <summary>
	/// Shared lookup for the stratum getters.
	/// </summary>
	Stratum GetStratum(int areaIndex, int stratumIndex) {
		Area area = stageData.areas[areaIndex];
		return area.strata[stratumIndex];
	}

	public List<float> GetAreaBlockBaseLife(int areaIndex){
		Area area = stageData.areas[areaIndex];
		// Returns the loaded list itself, not a copy.
		return area.blockBaseLife;
	}

	public List<float> GetAreaBlockDefense(int areaIndex){
		Area area = stageData.areas[areaIndex];
		return area.blockDefense;
	}

	public int GetStratumRows(int areaIndex, int stratumIndex) {
		return GetStratum(areaIndex, stratumIndex).rows;
	}

	public float GetStratumSpaceWeight(int areaIndex, int stratumIndex) {
		return GetStratum(areaIndex, stratumIndex).spaceWeight;
	}

	public float GetAreaStagePatternWeight(int areaIndex, int pattern) {
		Area area = stageData.areas[areaIndex];
		return area.stagePatternWeights[pattern];
	}

	public int GetAreaStagePatternSpaceMin(int areaIndex) {
		Area area = stageData.areas[areaIndex];
		return area.stagePatternSpaceMin;
	}

	public int GetAreaStagePatternSpaceMax(int areaIndex) {
		Area area = stageData.areas[areaIndex];
		return area.stagePatternSpaceMax;
	}

	public int GetAreaStagePatternCount(int areaIndex) {
		Area area = stageData.areas[areaIndex];
		// Valid pattern indices for GetAreaStagePatternWeight run from 0 to this count minus one.
		return area.stagePatternWeights.Count;
	}

	public int GetUnlockReqHaniwa(int areaIndex, int num) {
		Area area = stageData.areas[areaIndex];
		return area.unlockReqHaniwas[num];
	}

	public int GetUnlockReqAmount(int areaIndex, int num) {
		Area area = stageData.areas[areaIndex];
		return area.unlockReqAmounts[num];
	}

	public int GetUnlockCost(int areaIndex) {
		Area area = stageData.areas[areaIndex];
		return area.unlockCost;
	}
}
