// Stand-in for the game's weather simulation: no weather runs; the map keeps one mild temperature everywhere.
using ColossalFramework;
using UnityEngine;

public class WeatherManager : Singleton<WeatherManager>
{
	public bool m_enableWeather = true;

	/// <summary>
	/// The temperature of the map in degrees Celsius, the same at every point.
	/// </summary>
	public float m_currentTemperature = 20f;

	public float SampleTemperature(Vector3 position, bool ignoreWeather)
	{
		return m_currentTemperature;
	}
}
