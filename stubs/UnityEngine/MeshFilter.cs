// Stand-in for the engine's MeshFilter: the mesh a renderer on the same object would draw.
namespace UnityEngine
{
	public sealed class MeshFilter : Component
	{
		public Mesh sharedMesh { get; set; }
	}
}
