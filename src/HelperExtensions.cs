/*
 * Extension methods that turn game enum values into locale strings and sprite names, test flag
 * enums, and copy GPU textures into CPU-readable Texture2D objects. Most lookups pass the enum's
 * name as the key inside a locale category, so UI code can label toolbar, zoning, policy and
 * feature entries straight from PositionData items. The texture pair works as a chain:
 * MakeReadable blits into a temporary render texture, and ToTexture2D reads it back while briefly
 * swapping the active render target.
 */
using ColossalFramework.Globalization;
using ColossalFramework;
using ColossalFramework.Packaging;
using ColossalFramework.UI;
using ColossalFramework.Plugins;
using ColossalFramework.Importers;
using UnityEngine;

public static class HelperExtensions
{
    public static string GetLocalizedBuildingType(this ItemClass.Zone zone)
    {
        return Locale.Get("ZONEDBUILDING_TITLE", zone.Name());
    }

    public static string GetIconSpriteName(this PositionData<ItemClass.Service> service)
    {
        return "ToolbarIcon" + service.enumName;
    }

    /// <summary>
    /// The Water, FireDepartment and Education tabs use a different locale category when the
    /// matching DLC is owned. The checks run in order and the first match wins; any other service,
    /// or one without its DLC, falls through to the plain MAIN_TOOL entry.
    /// </summary>
    public static string GetLocalizedName(this PositionData<ItemClass.Service> service)
    {
        if (service.enumValue == ItemClass.Service.Water && SteamHelper.IsDLCOwned(SteamHelper.DLC.SnowFallDLC))
            return Locale.Get("MAIN_TOOL_WW", service.enumName);

        if (service.enumValue == ItemClass.Service.FireDepartment && SteamHelper.IsDLCOwned(SteamHelper.DLC.NaturalDisastersDLC))
            return Locale.Get("MAIN_TOOL_ND", service.enumName);

        if (service.enumValue == ItemClass.Service.Education && SteamHelper.IsDLCOwned(SteamHelper.DLC.CampusDLC))
            return Locale.Get("MAIN_TOOL_CAMPUS", service.enumName);

        return Locale.Get("MAIN_TOOL", service.enumName);
    }

    public static string GetLocalizedName(this PositionData<ItemClass.SubService> service)
    {
        return Locale.Get("MAIN_TOOL", service.enumName);
    }

    public static string GetIconSpriteName(this PositionData<ItemClass.SubService> service)
    {
        return "SubBarPublicTransport" + service.enumName;
    }

    public static string GetLocalizedName(this PositionData<UnlockManager.Feature> feature)
    {
        return Locale.Get("FEATURES", feature.enumName);
    }

    public static string GetLocalizedName(this PositionData<DistrictPolicies.Types> type)
    {
        return Locale.Get("POLICIES", type.enumName);
    }

    public static string GetLocalizedName(this PositionData<DistrictPolicies.Policies> type)
    {
        return Locale.Get("POLICIES", type.enumName);
    }

    public static string GetLocalizedName(this PositionData<ItemClass.Zone> type)
    {
        return Locale.Get("ZONING_TITLE", type.enumName);
    }

    public static string GetLocalizedDescription(this PositionData<ItemClass.Zone> type)
    {
        return Locale.Get("ZONING_DESC", type.enumName);
    }

    
    /// <summary>
    /// True only when every bit of flag is also set in filter. For filter 0b0110 and flag 0b0010
    /// the mask gives 0b0010 and returns true; for flag 0b1010 the mask still gives 0b0010, which
    /// differs from flag, so it returns false. A zero flag always yields true.
    /// </summary>
    public static bool IsFlagSet(this GeneratedScrollPanel.AssetFilter filter, GeneratedScrollPanel.AssetFilter flag)
    {
        return (filter & flag) == flag;
    }

    public static bool IsFlagSet(this GeneratedGroupPanel.GroupFilter filter, GeneratedGroupPanel.GroupFilter flag)
    {
        return (filter & flag) == flag;
    }

    public static bool IsFlagSet(this ItemClass.Availability filter, ItemClass.Availability flag)
    {
        return (filter & flag) == flag;
    }

    /// <summary>
    /// Copies any texture, including one whose pixels can't be read on the CPU, by drawing it into
    /// a temporary render texture of the same size. The temporary is released before returning, and
    /// the caller owns the new Texture2D.
    /// </summary>
    public static Texture2D MakeReadable(this Texture texture)
    {
        RenderTexture tempRT = RenderTexture.GetTemporary(texture.width, texture.height, 0);

        Graphics.Blit(texture, tempRT);

        Texture2D newTex = tempRT.ToTexture2D();

        RenderTexture.ReleaseTemporary(tempRT);

        return newTex;
    }

    public static Texture2D ToTexture2D(this RenderTexture rt)
    {
        // ReadPixels reads from whichever render texture is active, so rt is made active for the
        // read and the previous target is restored afterwards.
        RenderTexture prevRT = RenderTexture.active;

        RenderTexture.active = rt;

        Texture2D tex = new Texture2D(rt.width, rt.height);

        tex.ReadPixels(new Rect(0, 0, rt.width, rt.height), 0, 0);

        // Apply uploads the pixels that were read back into the texture's GPU copy.
        tex.Apply();

        RenderTexture.active = prevRT;

        return tex;
    }
}
