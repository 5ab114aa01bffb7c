/*
 * Opens each info view's legend panel through the info views bar. It checks the panel's labels,
 * meters and colours against the city's figures and the info manager's mode properties. Figures
 * are raised by adding to district 0's temp counters, which a run of frames turns into the values
 * the getters return. Expected texts are built from those getters after the run, so the checks
 * hold whatever the city already had. Open loads the city, clicks the mode's button and returns
 * the panel; Close hides the bar and checks the panel hid with it.
 */
using ColossalFramework;
using ColossalFramework.Math;
using ColossalFramework.UI;
using UnityEngine;
using Xunit;

/// <summary>
/// The info views: each legend panel opened through the info views bar shows the city's figures (district
/// 0, where the service buildings add theirs) and its mode's colours; the bar sets the info mode.
/// </summary>
public class InfoViewTests
{
	/// <summary>
	/// The mode's button in the info views bar is clicked: its panel shows.
	/// </summary>
	private static T Open<T>(InfoManager.InfoMode mode) where T : InfoViewPanel
	{
		City.Load();
		// The button is found by the mode's enum name. One frame lets the panel show.
		UIView.library.Show("InfoViewsPanel").Find<UIButton>(mode.ToString()).SimulateClick();
		City.Run(1);
		// The panel is looked up under its type's name.
		T panel = UIView.library.Get<T>(typeof(T).Name);
		Assert.True(panel.component.isVisible);
		return panel;
	}

	/// <summary>
	/// Closing the bar shows no mode: the panel hides.
	/// </summary>
	private static void Close(InfoViewPanel panel)
	{
		UIView.library.Hide("InfoViewsPanel");
		Assert.False(panel.component.isVisible);
	}

	/// <summary>
	/// Returned by ref, so the += lines below change the buffer's element itself.
	/// </summary>
	private static ref District CityData()
	{
		return ref Singleton<DistrictManager>.instance.m_districts.m_buffer[0];
	}

	/// <summary>
	/// Indexes the mode property array directly by the number each test passes.
	/// </summary>
	private static InfoProperties.ModeProperties Mode(int mode)
	{
		return Singleton<InfoManager>.instance.m_properties.m_modeProperties[mode];
	}

	[Fact]
	public void ElectricityPanelShowsCapacityAndConsumptionInMW()
	{
		ElectricityInfoViewPanel panel = Open<ElectricityInfoViewPanel>(InfoManager.InfoMode.Electricity);
		// What a power plant and its consumers outside any district add during a step.
		CityData().m_productionData.m_tempElectricityCapacity += 12999u;
		CityData().m_playerConsumption.m_tempElectricityConsumption += 4000u;
		// The lower bound allows for producers the city already had. The run moves the temp values
		// into the figures read below.
		City.Run(256);
		int capacity = CityData().GetElectricityCapacity();
		int consumption = CityData().GetElectricityConsumption();
		Assert.InRange(capacity, 12999, int.MaxValue);
		// Integer division: with only the added 12999, 12999 / 1000 = 12, giving "Production: 12
		// MW".
		Assert.Equal("Production: " + (capacity / 1000) + " MW", panel.Find<UILabel>("Production").text);
		Assert.Equal("Consumption: " + (consumption / 1000) + " MW", panel.Find<UILabel>("Consumption").text);
		Assert.Equal(InfoViewPanel.GetPercentage(capacity, consumption), panel.Find<UISlider>("ElectricityMeter").value);
		Assert.Equal((Color32)Mode(1).m_negativeColor, panel.Find<UISprite>("ColorDisconnected").color);
		Close(panel);
	}

	[Fact]
	public void CrimePanelShowsPrisonersJailCapacityAndCrimeRate()
	{
		CrimeInfoViewPanel panel = Open<CrimeInfoViewPanel>(InfoManager.InfoMode.CrimeRate);
		// What a police station's jail outside any district adds during a step.
		CityData().m_productionData.m_tempCriminalCapacity += 50u;
		CityData().m_productionData.m_tempCriminalAmount += 30u;
		CityData().m_productionData.m_tempCriminalExtra += 40u;
		City.Run(256);
		District city = CityData();
		Assert.InRange(city.GetCriminalAmount(), 30, int.MaxValue);
		Assert.Equal("Prisoners: " + city.GetCriminalAmount(), panel.Find<UILabel>("Prisoners").text);
		Assert.Equal("Jail capacity: " + city.GetCriminalCapacity(), panel.Find<UILabel>("JailCapacity").text);
		// The meter weighs capacity against prisoners plus extra criminals. With only the added
		// values, that is 50 against 30 + 40 = 70.
		Assert.Equal(InfoViewPanel.GetPercentage(city.GetCriminalCapacity(), city.GetCriminalAmount() + city.GetExtraCriminals()), panel.Find<UISlider>("JailMeter").value);
		Assert.Equal("Crime rate - " + city.m_finalCrimeRate + "%", panel.Find<UILabel>("SafetyLabel").text);
		Assert.Equal(Mode(3).m_negativeColor, panel.Find<UITextureSprite>("SafetyGradient").renderMaterial.GetColor("_ColorB"));
		Close(panel);
	}

	[Fact]
	public void EducationPanelShowsSchoolFiguresAndItsTabsSwitchTheSubMode()
	{
		EducationInfoViewPanel panel = Open<EducationInfoViewPanel>(InfoManager.InfoMode.Education);
		ushort school;
		Randomizer randomizer = new Randomizer(1);
		// A real school is built so the capacity includes its places. The 300 places are the
		// figure the district test asserts for this prefab.
		Singleton<BuildingManager>.instance.CreateBuilding(out school, ref randomizer, PrefabCollection<BuildingInfo>.FindLoaded("Elementary School"), new Vector3(0f, 0f, -500f), 0f, 0, 0u);
		// The first run lets the new school register before the temp counts are added.
		City.Run(256);
		CityData().m_educated0Data.m_tempCount += 1000u;
		CityData().m_educated1Data.m_tempCount += 1000u;
		CityData().m_educated2Data.m_tempCount += 1000u;
		CityData().m_elementaryEligibleData.m_tempCount += 400u;
		CityData().m_education1Data.m_tempCount += 100u;
		City.Run(256);
		District city = CityData();
		Assert.InRange(city.GetEducation1Capacity(), 300, int.MaxValue);
		Assert.Equal("Capacity: " + city.GetEducation1Capacity(), panel.Find<UILabel>("ElementaryCapacity").text);
		Assert.Equal("Eligible: " + city.GetEducation1Need(), panel.Find<UILabel>("ElementaryEligible").text);
		Assert.Equal(city.GetEducation1Rate() + "% graduated", panel.Find<UILabel>("ElementaryGraduated").text);
		Assert.Equal(InfoViewPanel.GetPercentage(city.GetEducation1Capacity(), city.GetEducation1Need()), panel.Find<UISlider>("ElementaryMeter").value);
		// Sums all four education groups. Slice 1's span must equal group 1's share to four
		// decimals; with only the added counts that is 1000 / 3000 ≈ 0.3333.
		uint educated = city.m_educated0Data.m_finalCount + city.m_educated1Data.m_finalCount + city.m_educated2Data.m_finalCount + city.m_educated3Data.m_finalCount;
		Assert.Equal((float)city.m_educated1Data.m_finalCount / educated, panel.Find<UIRadialChart>("EducationChart").GetSlice(1).endValue - panel.Find<UIRadialChart>("EducationChart").GetSlice(1).startValue, 4);
		// The Library tab changes only the sub-mode; the main mode stays Education.
		panel.Find<UIButton>("Library").SimulateClick();
		City.Run(1);
		Assert.Equal(InfoManager.InfoMode.Education, Singleton<InfoManager>.instance.CurrentMode);
		Assert.Equal(InfoManager.SubInfoMode.LibraryEducation, Singleton<InfoManager>.instance.CurrentSubMode);
		Assert.Equal("Library availability", panel.Find<UILabel>("Grad").text);
		Assert.Equal("Libraries", panel.Find<UILabel>("Building").text);
		// No frame runs here, so the sub-mode and label change on the click itself.
		panel.Find<UIButton>("Elementary").SimulateClick();
		Assert.Equal(InfoManager.SubInfoMode.Default, Singleton<InfoManager>.instance.CurrentSubMode);
		Assert.Equal("Graduated", panel.Find<UILabel>("Grad").text);
		Close(panel);
		Singleton<BuildingManager>.instance.ReleaseBuilding(school);
	}

	[Fact]
	public void EntertainmentPanelTabsSwitchTheSubModeAndLegend()
	{
		EntertainmentInfoViewPanel panel = Open<EntertainmentInfoViewPanel>(InfoManager.InfoMode.Entertainment);
		// Here the Parks button is hidden and the Libraries button is widened to 200.
		Assert.False(panel.Find<UIButton>("Parks").isVisible);
		Assert.Equal(200f, panel.Find<UIButton>("Libraries").width);
		panel.Find<UIButton>("Libraries").SimulateClick();
		City.Run(1);
		Assert.Equal((InfoManager.SubInfoMode)3, Singleton<InfoManager>.instance.CurrentSubMode);
		Assert.Equal("Libraries", panel.Find<UILabel>("BuildingLabel").text);
		Assert.False(panel.Find<UIPanel>("LegendParks").isVisible);
		Assert.Equal((Color32)Mode(20).m_activeColor, panel.Find<UISprite>("ColorActive").color);
		Close(panel);
	}

	[Fact]
	public void DestructionPanelShowsItsTitlesAndColours()
	{
		DestructionInfoViewPanel panel = Open<DestructionInfoViewPanel>(InfoManager.InfoMode.Destruction);
		Assert.Equal("Destruction", panel.Find<UILabel>("DestructionLabel").text);
		Assert.Equal("Disaster Response Unit", panel.Find<UILabel>("Building").text);
		Assert.Equal(Mode(27).m_negativeColor, panel.Find<UITextureSprite>("CoverageGradient").renderMaterial.GetColor("_ColorB"));
		Close(panel);
	}

	[Fact]
	public void DisasterDetectionPanelShowsItsTitleAndGradient()
	{
		DisasterDetectionInfoViewPanel panel = Open<DisasterDetectionInfoViewPanel>(InfoManager.InfoMode.DisasterDetection);
		Material gradient = panel.Find<UITextureSprite>("Gradient").renderMaterial;
		Assert.Equal("Disaster detection", panel.Find<UILabel>("Label").text);
		Assert.Equal(Singleton<InfoManager>.instance.m_properties.m_neutralColor, gradient.GetColor("_ColorA"));
		Assert.Equal(Mode(28).m_activeColorB, gradient.GetColor("_ColorB"));
		Assert.Equal(1f / 4.5f, gradient.GetFloat("_Step"));
		Close(panel);
	}

	[Fact]
	public void DisasterRiskPanelShowsItsColours()
	{
		DisasterRiskInfoViewPanel panel = Open<DisasterRiskInfoViewPanel>(InfoManager.InfoMode.DisasterHazard);
		Assert.Equal((Color32)Mode(29).m_negativeColor, panel.Find<UISprite>("ColorEvacuated").color);
		Assert.Equal(Mode(29).m_targetColor, panel.Find<UITextureSprite>("Gradient").renderMaterial.GetColor("_ColorB"));
		Close(panel);
	}

	[Fact]
	public void EscapeRoutesPanelShowsItsTitleAndCoverageColours()
	{
		EscapeRoutesInfoViewPanel panel = Open<EscapeRoutesInfoViewPanel>(InfoManager.InfoMode.EscapeRoutes);
		Assert.Equal("Escape routes", panel.Find<UILabel>("Label").text);
		Assert.Equal((Color32)Mode(25).m_negativeColor, panel.Find<UISprite>("ColorEvacuated").color);
		Assert.Equal(Singleton<CoverageManager>.instance.m_properties.m_goodCoverage, panel.Find<UITextureSprite>("CoverageGradient").renderMaterial.GetColor("_ColorB"));
		Close(panel);
	}

	[Fact]
	public void InfoViewsBarSetsTheModeClickedAndClosingResetsIt()
	{
		City.Load();
		InfoViewsPanel bar = UIView.library.Show<InfoViewsPanel>("InfoViewsPanel");
		InfoManager info = Singleton<InfoManager>.instance;
		UIComponent electricity = UIView.library.Get<ElectricityInfoViewPanel>("ElectricityInfoViewPanel").component;
		UIComponent education = UIView.library.Get<EducationInfoViewPanel>("EducationInfoViewPanel").component;
		// Clicking a mode's button sets the mode at once and shows only that mode's panel.
		bar.component.Find<UIButton>("Electricity").SimulateClick();
		Assert.Equal(InfoManager.InfoMode.Electricity, info.CurrentMode);
		Assert.True(electricity.isVisible);
		bar.component.Find<UIButton>("Education").SimulateClick();
		Assert.Equal(InfoManager.InfoMode.Education, info.CurrentMode);
		// The bar's selected index is the clicked button's zOrder.
		Assert.Equal(bar.component.Find<UIButton>("Education").zOrder, bar.selectedIndex);
		Assert.False(electricity.isVisible);
		Assert.True(education.isVisible);
		// Clicking the selected button again turns the mode off and hides its panel.
		bar.component.Find<UIButton>("Education").SimulateClick();
		Assert.Equal(InfoManager.InfoMode.None, info.CurrentMode);
		Assert.False(education.isVisible);
		bar.component.Find<UIButton>("DisasterHazard").SimulateClick();
		Assert.Equal(InfoManager.InfoMode.DisasterHazard, info.CurrentMode);
		// Hiding the bar resets the mode to None and the selection to -1.
		UIView.library.Hide("InfoViewsPanel");
		Assert.Equal(InfoManager.InfoMode.None, info.CurrentMode);
		Assert.Equal(-1, bar.selectedIndex);
	}
}
