using System;
using System.Globalization;
using UnityEngine;

/// <summary>Countries and their flags; a flag number is an index into Flags.</summary>
public class GameConstants {

	public enum Flags {
		Italy, France, Spain, Germany, England, Croatia, Slovenia, Brazil, Argentina, USA, Australia, Japan
	}

	public class Country {
		public string countryName;
	}

	public static readonly GameConstants Instance = new GameConstants();

	public string[] FlagsFilenames { get; private set; }

	GameConstants() {
		string[] names = Enum.GetNames(typeof(Flags));
		FlagsFilenames = Array.ConvertAll(names, n => "flag-" + n.ToLower() + ".png");
	}

	public string FlagFilename(int flag) { return FlagsFilenames[flag]; }

	public Country CountryForFlag(int flag) { return new Country { countryName = ((Flags)flag).ToString() }; }

	/// <summary>The NGUI atlas names a flag without the file extension.</summary>
	public static void SetFlag(UISprite sprite, int flag) {
		sprite.spriteName = "flag-" + ((Flags)flag).ToString().ToLower();
	}
}

public static class GGFormat {
	/// <summary>Thousands separated; with freeIfZero a zero price reads "Free".</summary>
	public static string FormatPrice(int price, bool freeIfZero) {
		return freeIfZero && price == 0 ? "Free" : price.ToString("N0", CultureInfo.InvariantCulture);
	}

	/// <summary>Zero-padded, so NGUI tables that sort by name keep the index order.</summary>
	public static string IndexName(int index) { return index.ToString("D4"); }
}

/// <summary>
/// This free build's configuration, set in code and never read from a file or the environment.
/// </summary>
public class ConfigBase {
	protected static ConfigBase instance_;
	public static ConfigBase instance {
		get {
			if (instance_ == null) instance_ = new ConfigBase();
			return instance_;
		}
	}

	public bool isProVersion = false;
	public bool isProVersionAvailable = true;
	public bool canUseRate = true;
	public bool isPromotedUser = false;
	public string promotionMessage = "";
	public string proVersionPackage = "com.example.bocce.pro";
	// The store whose app pages OpenStoreUrl opens.
	public string rateProvider = "https://store.example.com/app/";
}
