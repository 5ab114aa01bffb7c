/*
 * Serializable pair of a mod's name and its 64-bit workshop ID.
 */
using System;
[System.Serializable]
public struct ModInfo
{
    public string modName;
    public ulong modWorkshopID;
}
