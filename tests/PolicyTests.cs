/*
 * Sets and unsets city, district and park policies through the district manager and reads them
 * back. The tests check how a city policy shows in each district or park, and how some park
 * policies switch on a linked city-wide policy. They also check which policies the unique-policies
 * achievement needs, and what an advertisement adds to the park step's cost. Each test unsets what
 * it set, so the shared city keeps the policies it had before.
 */
using System;
using ColossalFramework;
using ColossalFramework.PlatformServices;
using UnityEngine;
using Xunit;

/// <summary>
/// Policies: city, district and park policies set and unset through the district manager, the
/// unique policies check, and the policy costs charged on the park step.
/// </summary>
public class PolicyTests
{
	[Fact]
	public void CityDistrictAndParkPoliciesAreSetAndUnset()
	{
		City.Load();
		DistrictManager manager = Singleton<DistrictManager>.instance;
		byte district;
		byte park;
		Assert.True(manager.CreateDistrict(out district));
		// A brush of radius 60 paints the district. The cleanup at the end erases with id 0 and
		// radius 100 to cover it fully.
		manager.ApplyBrush(false, new Vector3(-500f, 0f, 500f), 60f, district);
		Assert.True(manager.CreatePark(out park, DistrictPark.ParkType.Generic, DistrictPark.ParkLevel.Level1));
		manager.SetCityPolicy(DistrictPolicies.Policies.SmokingBan);
		Assert.True(manager.IsCityPolicySet(DistrictPolicies.Policies.SmokingBan));
		// A city policy reads as set in the district too, and unsetting it at city level clears it
		// there.
		Assert.True(manager.IsDistrictPolicySet(DistrictPolicies.Policies.SmokingBan, district));
		manager.UnsetCityPolicy(DistrictPolicies.Policies.SmokingBan);
		Assert.False(manager.IsDistrictPolicySet(DistrictPolicies.Policies.SmokingBan, district));
		manager.SetDistrictPolicy(DistrictPolicies.Policies.HighriseBan, district);
		Assert.True(manager.IsDistrictPolicySet(DistrictPolicies.Policies.HighriseBan, district));
		// A district policy does not reach the city level.
		Assert.False(manager.IsCityPolicySet(DistrictPolicies.Policies.HighriseBan));
		manager.UnsetDistrictPolicy(DistrictPolicies.Policies.HighriseBan, district);
		Assert.False(manager.IsDistrictPolicySet(DistrictPolicies.Policies.HighriseBan, district));
		// A city-wide park policy goes to every park; a park's advertisement (a campus's varsity
		// ads) turns on its hidden city-wide advert event.
		manager.SetCityPolicy(DistrictPolicies.Policies.NightTours);
		Assert.True(manager.IsCityPolicySet(DistrictPolicies.Policies.NightTours));
		// The same propagation holds for parks: the city-wide NightTours reads as set in the park
		// until it is unset.
		Assert.True(manager.IsParkPolicySet(DistrictPolicies.Policies.NightTours, park));
		manager.UnsetCityPolicy(DistrictPolicies.Policies.NightTours);
		Assert.False(manager.IsParkPolicySet(DistrictPolicies.Policies.NightTours, park));
		manager.SetParkPolicy(DistrictPolicies.Policies.ParkAdvertisement, park);
		Assert.True(manager.IsParkPolicySet(DistrictPolicies.Policies.ParkAdvertisement, park));
		Assert.True(manager.IsCityPolicySet(DistrictPolicies.Policies.CityParkAd));
		manager.UnsetParkPolicy(DistrictPolicies.Policies.ParkAdvertisement, park);
		Assert.False(manager.IsParkPolicySet(DistrictPolicies.Policies.ParkAdvertisement, park));
		Assert.False(manager.IsCityPolicySet(DistrictPolicies.Policies.CityParkAd));
		byte campus;
		Assert.True(manager.CreatePark(out campus, DistrictPark.ParkType.University, DistrictPark.ParkLevel.Level1));
		// The team advert is found by offset from Team01Ad: a campus whose varsity identity index
		// is 2 maps to the second policy after Team01Ad.
		DistrictPolicies.Policies teamAd = DistrictPolicies.Policies.Team01Ad + manager.m_parks.m_buffer[campus].m_varsityIdentityIndex;
		manager.SetParkPolicy(DistrictPolicies.Policies.VarsitySportsAds, campus);
		Assert.True(manager.IsCityPolicySet(teamAd));
		manager.UnsetParkPolicy(DistrictPolicies.Policies.VarsitySportsAds, campus);
		Assert.False(manager.IsCityPolicySet(teamAd));
		manager.ReleasePark(campus);
		manager.ReleasePark(park);
		// Painting with id 0 and a larger radius erases the district, so its flags drop to None.
		manager.ApplyBrush(false, new Vector3(-500f, 0f, 500f), 100f, 0);
		Assert.Equal(District.Flags.None, manager.m_districts.m_buffer[district].m_flags);
	}

	/// <summary>
	/// The achievement comes only when every policy of the checked groups is in force somewhere.
	/// </summary>
	[Fact]
	public void UniquePoliciesAchievementNeedsEveryPolicyInForce()
	{
		City.Load();
		DistrictManager manager = Singleton<DistrictManager>.instance;
		System.Collections.Generic.List<DistrictPolicies.Policies> set = new System.Collections.Generic.List<DistrictPolicies.Policies>();
		foreach (DistrictPolicies.Policies policy in Enum.GetValues(typeof(DistrictPolicies.Policies)))
		{
			// Each group spans 32 values: a policy with value 70 gives 70 >> 5 = 2, so it is in
			// group 2 and is set.
			int group = (int)policy >> 5;
			// Policies that are already set are skipped, so the cleanup loop unsets only what this
			// test turned on. SponsorAd is held back to be set last.
			if (group >= 1 && group <= 5 && policy != DistrictPolicies.Policies.SponsorAd && !manager.IsCityPolicySet(policy))
			{
				manager.SetCityPolicy(policy);
				set.Add(policy);
			}
		}
		// With SponsorAd still off, the achievement is not yet given.
		Assert.False(PlatformService.achievements["UniquePolicies"].achieved);
		manager.SetCityPolicy(DistrictPolicies.Policies.SponsorAd);
		set.Add(DistrictPolicies.Policies.SponsorAd);
		Assert.True(PlatformService.achievements["UniquePolicies"].achieved);
		foreach (DistrictPolicies.Policies policy in set)
		{
			manager.UnsetCityPolicy(policy);
		}
	}

	[Fact]
	public void ParkAdvertisementIsChargedOnTheParkStep()
	{
		City.Load();
		DistrictManager manager = Singleton<DistrictManager>.instance;
		EconomyManager economy = Singleton<EconomyManager>.instance;
		byte park;
		Assert.True(manager.CreatePark(out park, DistrictPark.ParkType.Generic, DistrictPark.ParkLevel.Level1));
		// The first 256 frames measure the park's cost without the policy, giving a baseline.
		long money = economy.m_cashAmount;
		City.Run(256);
		long without = money - economy.m_cashAmount;
		manager.SetParkPolicy(DistrictPolicies.Policies.ParkAdvertisement, park);
		money = economy.m_cashAmount;
		City.Run(256);
		// Two equal runs of 256 frames are compared, so the difference is the advertisement's
		// charge alone, apart from the park's own upkeep.
		Assert.Equal(without + 1250L, money - economy.m_cashAmount);
		manager.ReleasePark(park);
	}
}
