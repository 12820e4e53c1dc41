/*
 * Holds the bocce ball catalogue and the value range of each performance category. Init runs
 * before any use: it numbers each config, carries balls owned in the old shop into the inventory,
 * and takes the last old-shop selection as the used ball. It also widens each category range to
 * the lowest and highest value across all configs. Configs then read those ranges to scale their
 * stats to 0..1 for display. The lookup methods fall back to the first config, so the list must
 * not be empty.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BocceShopConfig : ScriptableObjectSingleton<BocceShopConfig> {

	/// <summary>
	/// One range per category, built in Init; VisualPerformance reads it through
	/// GetPerformanceRange.
	/// </summary>
	public Dictionary<PerformanceCategory, PerformanceRange> ranges = new Dictionary<PerformanceCategory, PerformanceRange>();

	public List<BocceConfig> configs = new List<BocceConfig>();

	[Serializable]
	public class BocceConfig {

		public string name;

		/// <summary>
		/// Position in configs, set by Init. Index 0 is the default ball: it counts as owned, and
		/// as used when no used id is stored.
		/// </summary>
		protected int index;

		public BocceType type;

		public float lineLength;
		public float powerExtend;
		public float additionalTime;

		public SingleCurrencyPrice price;

		public bool isFromOriginalBocceShop = false;
		public int originalIndex;

		public LockCondition lockCondition;

		[NonSerialized]
		protected BocceShopConfig config;

		public Color bocceColor = Color.white;
		public Color patternColor = Color.white;
		public string patternSpriteName = string.Empty;

		public string bckSpriteName = "BocceMask";

		public string id { get { return "BOCCE_BALL_" + name; } }

		public bool isLocked { get { return lockCondition.isLocked; } }

		public bool isOwned { get { return index == 0 || PlayerInventory.instance.isOwned(this); } }

		public bool isUsed {
			get {
				string usedItemId = GGPlayerSettings.instance.GetUsedItemId(GGPlayerSettings.UsedItemType.BocceBall);
				// With no stored used id, only the first config reports itself as used.
				if (string.IsNullOrEmpty(usedItemId)) return index == 0;
				else return usedItemId == id;
			}
		}

		public void Use() {
			GGPlayerSettings.instance.SetUsedItem(GGPlayerSettings.UsedItemType.BocceBall, id);
		}

		public void Init(BocceShopConfig config, int index) {
			this.config = config;
			this.index = index;
		}

		/// <summary>
		/// Maps a category to its stat field; any value outside the three cases falls back to
		/// additionalTime.
		/// </summary>
		public float Performance(PerformanceCategory category) {
			switch (category) {
			case PerformanceCategory.Aim: return lineLength;
			case PerformanceCategory.Power: return powerExtend;
			case PerformanceCategory.Time: return additionalTime;
			}

			return additionalTime;
		}

		public float VisualPerformance(PerformanceCategory category) {
			float value = this.Performance(category);
			// Example: an Aim range of min 2 and max 6 with lineLength 5 gives (5-2)/(6-2) = 0.75.
			// Mathf.InverseLerp clamps the result to 0..1 and returns 0 when min equals max.
			PerformanceRange range = config.GetPerformanceRange(category);
			return range.InverseLerp(value);
		}
	}

	public enum BocceType {
		Standard,
		Pro
	}

	public enum PerformanceCategory {
		Aim,
		Power,
		Time
	}

	[Serializable]
	public class PerformanceRange {
		public float min;
		public float max;
		public PerformanceCategory category;

		public PerformanceRange(PerformanceCategory category) {
			this.category = category;
		}

		public float InverseLerp(float value) {
			return Mathf.InverseLerp(min, max, value);
		}
	}

	/// <summary>
	/// Ranges must exist before the loop, because the loop reads them by category for every config.
	/// </summary>
	protected override void Init() {
		foreach (PerformanceCategory category in Enum.GetValues(typeof(PerformanceCategory))) {
			ranges.Add(category, new PerformanceRange(category));
		}

		int lastUsedIndex = GGPlayerSettings.instance.BoccePropertyForType(BoccePropertyType.BocceBall).activeIndex;
		BocceConfig lastUsedOldShop = null;

		foreach (BocceConfig config in configs) {
			// IndexOf returns the first match, so an instance listed twice gets its first
			// position.
			config.Init(this, configs.IndexOf(config));
			PlayerInventory inventory = PlayerInventory.instance;
			if (config.isFromOriginalBocceShop) {
				if (inventory.isOwned(BoccePropertyType.BocceBall, config.originalIndex)) {
					Debug.Log("Owning " + config.originalIndex);
					inventory.buyItem(config);
				}
				// Old index 0 is the standard ball, so it is never migrated. If several configs
				// match, the last one wins.
				if (config.originalIndex == lastUsedIndex && lastUsedIndex != 0) lastUsedOldShop = config; // Last used, first one is standard
			}

			foreach (PerformanceCategory category in Enum.GetValues(typeof(PerformanceCategory))) {
				PerformanceRange range = ranges[category];
				float value = config.Performance(category);

				// The first config seeds min and max, so the ranges don't start from the defaults
				// of 0.
				if (configs.IndexOf(config) == 0) {
					range.min = value;
					range.max = value;
				}

				range.min = MathEx.Min(value, range.min);
				range.max = MathEx.Max(value, range.max);
			}
		}

		// Migration runs once, after all configs are owned and indexed. It records the new id as
		// used, then saves 0 for the old bocce ball property.
		if (lastUsedOldShop != null) {
			GGPlayerSettings settings = GGPlayerSettings.instance;
			settings.SetUsedItem(GGPlayerSettings.UsedItemType.BocceBall, lastUsedOldShop.id);
			settings.SaveBocceProperty(0, BoccePropertyType.BocceBall);
		}
	}

	public BocceConfig GetBocceById(string id) {
		// A null or empty id returns null, but an id that matches nothing returns the first
		// config.
		if (string.IsNullOrEmpty(id)) return null;

		foreach (BocceConfig config in configs) {
			if (config.id == id) return config;
		}

		return configs[0];
	}

	public BocceConfig GetUsedBocce() {
		// Returns the first config whose isUsed is true, or the default if none is.
		foreach (BocceConfig config in configs) {
			if (config.isUsed) return config;
		}

		return configs[0];
	}

	public BocceConfig GetDefaultBocce() {
		return configs[0];
	}

	public PerformanceRange GetPerformanceRange(PerformanceCategory category) {
		return ranges[category];
	}
}
