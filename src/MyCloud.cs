/*
 * Lists which saved game values take part in cloud sync and decides whether incoming cloud data
 * wins. datas builds, on first access only, a map from key name to a wrapper around the matching
 * Data.I field. OverrideValues reads the remote total-games counter as an Int32 at its offset in
 * the byte buffer and accepts the remote data only when it is strictly greater than the local
 * value; for example, remote 12 against local 10 returns true, and equal counts return false.
 * register_onchange hooks the callback to that same counter.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class MyCloud : Cloud.DataBag {
	/// <summary>
	/// Cached after the first datas call, so the key set is fixed from then on.
	/// </summary>
	Dictionary<string, Cloud.OverridableData> d;
	public override Dictionary<string, Cloud.OverridableData> datas {
		get {
			if (d == null) {
				d = new Dictionary<string, Cloud.OverridableData>();
				d.Add("currentDifficulty", new Cloud.OverridablePlayerPref(Data.I.currentDifficulty));
				d.Add("currentPack", new Cloud.OverridablePlayerPrefArrayInt(Data.I.currentPack, 5, 0));
				d.Add("currentLevel", new Cloud.OverridablePlayerPrefArray2DInt(Data.I.currentLevel, 5, 100,0));
				d.Add("CountLevelDone", new Cloud.OverridablePlayerPrefArray2DInt(Data.I.CountLevelDone, 5, 30,0));
				d.Add("CountLevelDoneDifficulty", new Cloud.OverridablePlayerPrefArrayInt(Data.I.CountLevelDoneDifficulty, 5, 0));
				d.Add("LevelDone", new Cloud.OverridablePlayerPrefArray3DBool(Data.I.LevelDone, 5, 30, 100, false));
				d.Add("PackBought",  new Cloud.OverridablePlayerPrefArray2DBool(Data.I.PackBought, 5, 30, false));
				d.Add("Money", new Cloud.OverridablePlayerPrefTransaction(Data.I.Money));
				d.Add("seedMix", new Cloud.OverridablePlayerPref(Data.I.seedMix));
				d.Add("numberMix", new Cloud.OverridablePlayerPref(Data.I.numberMix));
				d.Add("achievment_quest_index", new Cloud.OverridablePlayerPref(Data.I.achievment_quest_index));
				d.Add("achievment_quest_start", new Cloud.OverridablePlayerPref(Data.I.achievment_quest_start));
				d.Add("achievment_quest_goal", new Cloud.OverridablePlayerPref(Data.I.achievment_quest_goal));
				d.Add("achievment_Rang", new Cloud.OverridablePlayerPrefArrayInt(Data.I.achievment_Rang, 5, 0));
				d.Add("achi_count_total_games", new Cloud.OverridablePlayerPref(Data.I.achi_count_total_games));
				d.Add("achi_count_total_hint", new Cloud.OverridablePlayerPref(Data.I.achi_count_total_hint));
				d.Add("achi_count_total_coins", new Cloud.OverridablePlayerPref(Data.I.achi_count_total_coins));
				d.Add("achi_count_total_levels_without_hint", new Cloud.OverridablePlayerPref(Data.I.achi_count_total_levels_without_hint));
				d.Add("achi_count_total_levels_time", new Cloud.OverridablePlayerPref(Data.I.achi_count_total_levels_time));
			}
			return d;
		}
	}
	public override bool OverrideValues(
			byte[] datas,
			Dictionary<string, int> offsets,
			Dictionary<string, int> lengths) {
		// Looks up the offset by key, so the buffer's offsets must contain
		// "achi_count_total_games".
		int v = BitConverter.ToInt32(datas, offsets["achi_count_total_games"]);
		return v > Data.I.achi_count_total_games.val;
	}
	public override void register_onchange(Action onchange) {
		Data.I.achi_count_total_games.addOnChange(onchange);
	}
}
