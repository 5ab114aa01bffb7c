/// <summary>
/// Contract for a manager that takes part in rendering: paired begin and end calls for rendering
/// and overlays per camera, an underground overlay call, reference and render-data setup, and two
/// group methods. Those take ref counters, indices, bounds and distances, so the implementer reads
/// and updates the caller's values in place, and CalculateGroupData also returns a bool.
/// </summary>
public interface IRenderableManager
{
    string GetName();
    DrawCallData GetDrawCallData();

    void BeginRendering(RenderManager.CameraInfo cameraInfo);
    void EndRendering(RenderManager.CameraInfo cameraInfo);

    void BeginOverlay(RenderManager.CameraInfo cameraInfo);
    void EndOverlay(RenderManager.CameraInfo cameraInfo);
    void UndergroundOverlay(RenderManager.CameraInfo cameraInfo);

    void CheckReferences();
    void InitRenderData();
    bool CalculateGroupData(int groupX, int groupZ, int layer, ref int vertexCount, ref int triangleCount, ref int objectCount, ref RenderGroup.VertexArrays vertexArrays);
    void PopulateGroupData(int groupX, int groupZ, int layer, ref int vertexIndex, ref int triangleIndex, UnityEngine.Vector3 groupPosition, RenderGroup.MeshData data, ref UnityEngine.Vector3 min, ref UnityEngine.Vector3 max, ref float maxRenderDistance, ref float maxInstanceDistance, ref bool requireSurfaceMaps);
}
