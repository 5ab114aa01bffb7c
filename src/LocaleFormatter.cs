/*
 * Turns game values into display strings. Each formatter renders a number with the game's money
 * format and the current locale's culture, then drops it into a localized template that
 * FormatGeneric looks up by key. The string constants are tooltip field names, not locale keys.
 */
using ColossalFramework;
using ColossalFramework.Globalization;

/// <summary>
/// Formats localized texts, money and percentages, and names the fields of a tooltip
/// (see TooltipHelper).
/// </summary>
public static class LocaleFormatter
{
	public const string Title = "title";

	public const string Sprite = "sprite";

	public const string Text = "text";

	public const string Locked = "locked";

	public const string Cost = "cost";

	public const string LockedInfo = "lockedInfo";

	public const string UnlockDesc = "unlockDesc";

	public const string UnlockPopulationProgressText = "unlockProgress";

	public const string UnlockPopulationTarget = "unlockTarget";

	public const string UnlockPopulationCurrent = "unlockCurrent";

	public static string FormatGeneric(string id, params object[] args)
	{
		// SafeFormat fills the looked-up template with the arguments in order.
		return StringUtils.SafeFormat(Locale.Get(id), args);
	}

	/// <summary>
	/// Costs are kept in cents: 12345 shows as 123.45.
	/// </summary>
	public static string FormatCost(int cost, bool isDistanceBased)
	{
		string money = ((float)cost * 0.01f).ToString(Settings.moneyFormat, LocaleManager.cultureInfo);
		// The per-cell variant wraps the formatted amount in its own template.
		return isDistanceBased ? FormatGeneric("COST_PERCELL", money) : money;
	}

	public static string FormatUpkeep(int upkeep, bool isDistanceBased)
	{
		return FormatGeneric(isDistanceBased ? "AIINFO_UPKEEP_PERCELL" : "AIINFO_UPKEEP", ((float)upkeep * 0.01f).ToString(Settings.moneyFormat, LocaleManager.cultureInfo));
	}

	/// <summary>
	/// Unlike cost and upkeep, the value is formatted as given, with no division by a hundred.
	/// </summary>
	public static string FormatCubicCost(float cost)
	{
		return FormatGeneric("COST_PERCUBICMETER", cost.ToString(Settings.moneyFormat, LocaleManager.cultureInfo));
	}

	public static string FormatPercentage(int value)
	{
		return FormatGeneric("PERCENTAGE", value);
	}
}
