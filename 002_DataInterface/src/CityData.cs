/*
 * Declares city status codes, string keys for city properties, and the CityData record that holds
 * one city's values together with its UI prefab and effect object.
 */
using UnityEngine;

/// <summary>
/// Status codes for a city. Constants, as the screens switch on them.
/// </summary>
public static class CityStatus
{
    public const int NotOpened = 0;
    public const int HasOpened = 1;
    public const int NoGuard = 2;
    /// <summary>
    /// HasNoGuard is an alias, so a check against either name matches the value 2.
    /// </summary>
    public const int HasNoGuard = NoGuard;
    public const int HasGuard = 3;
}

public static class CityProperty
{
    public static readonly string status = "1";
    public static readonly string GuardID = "2";
    public static readonly string CurSilver = "4";
    public static readonly string LastSilverTime = "5";
}
public class CityData
{
    public int CityID;
    public int status;
    public long GuardID;
    public int CurSilver;
    public int LastSilverTime;
    public int StorageVolume;
    public bool CanTaleSilver;
    public string CityName;
    public string GuardName;
    public dfControl prefab;
    public GameObject effect;
}
