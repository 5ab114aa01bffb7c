// Stand-in for the framework's IDataContainer: an object that writes itself to and reads itself from a DataSerializer.
namespace ColossalFramework.IO
{
	public interface IDataContainer
	{
		void Serialize(DataSerializer s);

		void Deserialize(DataSerializer s);

		// Called once the whole stream has been read.
		void AfterDeserialize(DataSerializer s);
	}
}
