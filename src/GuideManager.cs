using ColossalFramework;

/// <summary>
/// Keeps the hints that are not tied to one manager: per public service, and a few city wide ones.
/// </summary>
public class GuideManager : SimulationManagerBase<GuideManager, GuideController>
{
	public ServiceTypeGuide[] m_serviceNeeded;

	public ServiceTypeGuide[] m_serviceNotUsed;

	public GenericGuide m_renameNotUsed;

	public GenericGuide m_festivalColorNotUsed;

	public GenericGuide m_ticketPricesNotUsed;

	protected override void Awake()
	{
		base.Awake();
		this.m_serviceNeeded = new ServiceTypeGuide[ItemClass.PUBLIC_SERVICE_COUNT];
		this.m_serviceNotUsed = new ServiceTypeGuide[ItemClass.PUBLIC_SERVICE_COUNT];
		for (int i = 0; i < ItemClass.PUBLIC_SERVICE_COUNT; i++)
		{
			this.m_serviceNeeded[i] = new ServiceTypeGuide();
			this.m_serviceNotUsed[i] = new ServiceTypeGuide();
		}
		this.m_renameNotUsed = new GenericGuide();
		this.m_festivalColorNotUsed = new GenericGuide();
		this.m_ticketPricesNotUsed = new GenericGuide();
	}
}
