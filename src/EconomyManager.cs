/*
 * Keeps one signed cash total. Fees and construction draw from it only when it covers them, while
 * every other resource kind is taken or added unconditionally. The overloads taking an ItemClass
 * pass on its service, sub service and level.
 */
using ColossalFramework;

/// <summary>
/// The city's money, in cents. Construction and fees are refused when the money does not cover
/// them; upkeep and policy costs are always taken, even into debt.
/// </summary>
public class EconomyManager : Singleton<EconomyManager>
{
	public enum Resource
	{
		None,
		Construction,
		Maintenance,
		PolicyCost,
		FeePayment,
		PublicIncome,
		PrivateIncome,
		RewardAmount,
		RefundAmount
	}

	public const long START_MONEY = 7000000L;

	public long m_cashAmount = START_MONEY;

	public EconomyWrapper m_EconomyWrapper = new EconomyWrapper();

	private static bool IsRefusable(Resource resource)
	{
		return resource == Resource.Construction || resource == Resource.FeePayment;
	}

	/// <summary>
	/// Reports how much a fetch could take. With 500 in cash, a construction of 800 peeks 500, and
	/// with cash at -200 it peeks 0. Every other kind returns the full amount.
	/// </summary>
	public int PeekResource(Resource resource, int amount)
	{
		if (IsRefusable(resource) && this.m_cashAmount < amount)
		{
			return (int)System.Math.Max(0L, this.m_cashAmount);
		}
		return amount;
	}

	public int FetchResource(Resource resource, int amount, ItemClass itemClass)
	{
		return this.FetchResource(resource, amount, itemClass.m_service, itemClass.m_subService, itemClass.m_level);
	}

	/// <summary>
	/// This is all or nothing. A fee of 800 with 500 in cash returns 0 and leaves the cash alone,
	/// while maintenance of 800 takes the cash to -300.
	/// </summary>
	public int FetchResource(Resource resource, int amount, ItemClass.Service service, ItemClass.SubService subService, ItemClass.Level level)
	{
		if (IsRefusable(resource) && this.m_cashAmount < amount)
		{
			return 0;
		}
		this.m_cashAmount -= amount;
		return amount;
	}

	public int AddResource(Resource resource, int amount, ItemClass itemClass)
	{
		return this.AddResource(resource, amount, itemClass.m_service, itemClass.m_subService, itemClass.m_level);
	}

	public int AddResource(Resource resource, int amount, ItemClass.Service service, ItemClass.SubService subService, ItemClass.Level level)
	{
		this.m_cashAmount += amount;
		return amount;
	}
}
