/// <summary>
/// Two terrain callbacks, each receiving the affected height, surface and zone areas.
/// </summary>
public interface ITerrainManager
{
    void TerrainUpdated(TerrainArea heightArea, TerrainArea surfaceArea, TerrainArea zoneArea);
    void AfterTerrainUpdate(TerrainArea heightArea, TerrainArea surfaceArea, TerrainArea zoneArea);
}
