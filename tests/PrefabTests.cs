/*
 * Checks prefabs and events after the city loads. Event prefabs found by name carry their AI, and
 * events created at a building are chained on it and go when it is released. A prop's variation
 * depends on a district's event policies, and notification icons rise and expire or split one per
 * removed problem. The Icon helper scans the notification manager's buffered items for a level-up
 * icon at a position. It throws when there is none, and the expiry test uses that as its not-found
 * signal.
 */
using ColossalFramework;
using ColossalFramework.Math;
using UnityEngine;
using Xunit;

/// <summary>
/// The scene's event and prop prefabs after loading, the events of the event manager and the notification events.
/// </summary>
public class PrefabTests
{
	[Fact]
	public void EventCollectionPrefabsAreFoundByName()
	{
		City.Load();
		EventInfo match = PrefabCollection<EventInfo>.FindLoaded("Basketball Match");
		Assert.IsType<VarsitySportsMatchAI>(match.m_eventAI);
		// The event's AI points back to the prefab that holds it.
		Assert.Same(match, match.m_eventAI.m_info);
		Assert.IsType<AcademicYearAI>(PrefabCollection<EventInfo>.FindLoaded("Academic Year").m_eventAI);
	}

	[Fact]
	public void EventOfAReleasedBuildingIsReleased()
	{
		City.Load();
		EventManager events = Singleton<EventManager>.instance;
		ushort building = CampusTests.Build("Stadium", 650f, -350f);
		ushort first;
		ushort second;
		Assert.True(events.CreateEvent(out first, building, PrefabCollection<EventInfo>.FindLoaded("Basketball Match")));
		Assert.True(events.CreateEvent(out second, building, PrefabCollection<EventInfo>.FindLoaded("Basketball Match")));
		// The building's event index holds the first event, and the second is chained behind it
		// through m_nextBuildingEvent.
		Assert.Equal(first, Singleton<BuildingManager>.instance.m_buildings.m_buffer[building].m_eventIndex);
		Assert.Equal(second, events.m_events.m_buffer[first].m_nextBuildingEvent);
		// The second event starts two game hours after the first expires, with the frame count
		// rounded.
		Assert.Equal(events.m_events.m_buffer[first].m_expireFrame + (uint)Mathf.RoundToInt(2f * SimulationManager.DAYTIME_HOUR_TO_FRAME), events.m_events.m_buffer[second].m_startFrame);
		int count = events.m_eventCount;
		Singleton<BuildingManager>.instance.ReleaseBuilding(building);
		// Releasing the building takes effect on the next step, which removes both chained events
		// from the count.
		City.Run(1);
		Assert.Equal(count - 2, events.m_eventCount);
		Assert.Equal(EventData.Flags.None, events.m_events.m_buffer[first].m_flags);
	}

	[Fact]
	public void PropVariationFollowsItsPolicy()
	{
		City.Load();
		PropInfo board = PrefabCollection<PropInfo>.FindLoaded("Ad Board");
		PropInfo parkAd = PrefabCollection<PropInfo>.FindLoaded("City Park Ad Board");
		Assert.True(board.m_prefabInitialized);
		Assert.Equal("Advertisement board", board.GetLocalizedTitle());
		Assert.Equal(1000, board.GetConstructionCost());
		Randomizer randomizer = new Randomizer(7);
		District district = default(District);
		// The randomizer is passed by ref and shared by every call. With no event policy the board
		// is its own variation; CityParkAd swaps in the park advert board, while ZooAd does not.
		Assert.Same(board, board.GetVariation(ref randomizer, ref district));
		district.m_eventPolicies = DistrictPolicies.Event.CityParkAd;
		Assert.Same(parkAd, board.GetVariation(ref randomizer, ref district));
		district.m_eventPolicies = DistrictPolicies.Event.ZooAd;
		Assert.Same(board, board.GetVariation(ref randomizer, ref district));
		Assert.Same(parkAd, board.GetVariation(ref randomizer));
	}

	[Fact]
	public void NotificationEventRisesThenExpires()
	{
		City.Load();
		NotificationManager notifications = Singleton<NotificationManager>.instance;
		ushort building = CampusTests.Build("Museum", 350f, -350f);
		Vector3 position = Singleton<BuildingManager>.instance.m_buildings.m_buffer[building].m_position;
		notifications.AddEvent(NotificationEvent.Type.LevelUp, position, 1f);
		City.Run(1);
		// The icon's height is taken after one frame. It is higher 30 frames later, and 90 frames
		// after that it is gone, so Icon throws.
		float y = Icon(position).m_position.y;
		City.Run(30);
		Assert.True(Icon(position).m_position.y > y);
		City.Run(90);
		Assert.Throws<Xunit.Sdk.XunitException>(() => Icon(position));
		Singleton<BuildingManager>.instance.ReleaseBuilding(building);
	}

	[Fact]
	public void RemovedProblemsPopOffEachInItsOwnIcon()
	{
		City.Load();
		ushort building = CampusTests.Build("Museum", 350f, -300f);
		Vector3 position = Singleton<BuildingManager>.instance.m_buildings.m_buffer[building].m_position;
		// Going from Water and Sewage to no problems removes both at once.
		Singleton<BuildingManager>.instance.UpdateNotifications(building, Notification.Problem.Water | Notification.Problem.Sewage, Notification.Problem.None);
		City.Run(1);
		System.Collections.Generic.List<int> regions = new System.Collections.Generic.List<int>();
		FastList<NotificationManager.BufferedItem> items = Singleton<NotificationManager>.instance.m_bufferedItems;
		for (int i = 0; i < items.m_size; i++)
		{
			// Only x and z are compared, because an icon's y changes as it rises.
			if (items.m_buffer[i].m_position.x == position.x && items.m_buffer[i].m_position.z == position.z)
			{
				regions.Add(items.m_buffer[i].m_regionIndex);
			}
		}
		// Each removed problem gets its own buffered icon, read back by region index as 1 and then
		// 2.
		Assert.Equal(new int[] { 1, 2 }, regions);
		Singleton<BuildingManager>.instance.ReleaseBuilding(building);
	}

	private static NotificationManager.BufferedItem Icon(Vector3 position)
	{
		FastList<NotificationManager.BufferedItem> items = Singleton<NotificationManager>.instance.m_bufferedItems;
		for (int i = 0; i < items.m_size; i++)
		{
			// The region index is matched as 153 plus the level-up type's value, and the position
			// on x and z only.
			if (items.m_buffer[i].m_regionIndex == 153 + (int)NotificationEvent.Type.LevelUp && items.m_buffer[i].m_position.x == position.x && items.m_buffer[i].m_position.z == position.z)
			{
				return items.m_buffer[i];
			}
		}
		throw new Xunit.Sdk.XunitException("no icon");
	}
}
