/*
 * Reads a JSON table of areas, each holding strata, each holding ids with spawn weights, and
 * answers lookups by area and stratum position. Load must run before any query, because the table
 * starts as null. GetHaniwas and GetHaniwaWeights apply the same positive-weight filter in the
 * same order, so their regular entries pair up index by index as id and weight. Both then
 * optionally append special entries from haniwaLoader. GetAllHaniwas and GetRareHaniwa build on
 * the same per-stratum lists.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class HaniwaAppearanceLoader : Loader
{
    /// <summary>
    /// These nested classes mirror the JSON shape for JsonUtility, so their field names must match
    /// the JSON keys.
    /// </summary>
    [Serializable]
    private class HaniwaData
    {
        public List<Area> areas;
    }

    [Serializable]
    private class Area
    {
        public int id;
        public List<Stratum> strata;
    }

    [Serializable]
    private class Stratum
    {
        public int id;
        public List<Haniwa> haniwas;
    }

    /// <summary>
    /// Inside this loader, the name Haniwa refers to this nested entry class, not to the grid
    /// object.
    /// </summary>
    [Serializable]
    private class Haniwa
    {
        public int   id;
        public float weight;
    }

    private HaniwaData haniwaData;

    public HaniwaAppearanceLoader(Game game) : base(game) 
    {
        this.haniwaData = null;
    }

    public override void Load()
    {
        var text = GetData("haniwa_appearance");
        this.haniwaData = JsonUtility.FromJson<HaniwaData>(text);
    }

    /// <summary>
    /// The indices are list positions, not the id fields, so an out-of-range index throws. Entries
    /// with weight 0 or below are left out. Special ids are appended unless ignoreSpecial is set.
    /// </summary>
    public List<int> GetHaniwas(int areaIndex, int stratumIndex, bool forceGetSpecial = false, bool ignoreSpecial = false)
    {
        var area    = haniwaData.areas[areaIndex];
        var stratum = area.strata[stratumIndex];
        var result  = new List<int>();

        foreach (var haniwa in stratum.haniwas)
        {
            if (haniwa.weight > 0)
            {
                result.Add(haniwa.id);
            }
        }

        if (!ignoreSpecial)
        {
            result.AddRange(game.haniwaLoader.GetSpecialHaniwas(areaIndex, stratumIndex, forceGetSpecial));
        }

        return result;
    }

    /// <summary>
    /// Gathers strata 0 through 5 with forceGetSpecial set, so the area must have at least six
    /// strata. Ids that appear in several strata are kept as duplicates.
    /// </summary>
    public List<int> GetAllHaniwas(int areaIndex)
    {
        var result  = new List<int>();
        for (int i = 0; i < 6; i++)
        {
            result.AddRange(GetHaniwas(areaIndex, i, true));
        }

        return result;
    }

    public List<float> GetHaniwaWeights(int areaIndex, int stratumIndex, bool ignoreSpecial = false)
    {
        var area    = haniwaData.areas[areaIndex];
        var stratum = area.strata[stratumIndex];
        var result  = new List<float>();

        foreach (var haniwa in stratum.haniwas)
        {
            if (haniwa.weight > 0)
            {
                result.Add(haniwa.weight);
            }
        }


        if (!ignoreSpecial)
        {
            result.AddRange(game.haniwaLoader.GetSpecialHaniwaWeights(areaIndex, stratumIndex));
        }

        return result;
    }

    // idが最も１個の報酬が大きいハニワを返す
    public int GetRareHaniwa(int areaIndex, int stratumIndex)
    {
        var area    = haniwaData.areas[areaIndex];
        var stratum = area.strata[stratumIndex];
        {
            if (stratum.haniwas.Count > 0)
            {
                // Only positive-weight entries compete, and each one's reward is read with second
                // argument 0. Because the test is >=, a tie goes to the later entry: rewards 5, 9,
                // 9 return the third id. If no entry has positive weight, the first entry's id is
                // returned.
                int idMax = stratum.haniwas[0].id;
                int reward;
                int rewardMax = 0;

                foreach (var haniwa in stratum.haniwas)
                {
                    if (haniwa.weight > 0)
                    {
                        reward = game.haniwaLoader.GetHaniwaReward(haniwa.id, 0);
                        if (reward >= rewardMax)
                        {
                            rewardMax = reward;
                            idMax     = haniwa.id;
                        }
                    }
                }

                return idMax;
            }
        }

        // An empty stratum returns 0.
        return 0;
    }

}
