/// <summary>
/// Bit flags for log channels; All is 0x7F, the OR of all seven channels.
/// </summary>
[System.Flags]
public enum LogChannel
{
	None = 0x0,
	Core = 0x1,
	CommandLine = 0x2,
	Serialization = 0x4,
	Editor = 0x8,
	HTTP = 0x10,
	Modding = 0x20,
	AssetImporter = 0x40,
	All = 0x7F
}
