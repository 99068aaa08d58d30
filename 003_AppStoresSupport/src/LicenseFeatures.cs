using System;

/// <summary>
/// The features a licence unlocks, as the licence server sends them; None for a plain licence.
/// </summary>
[Flags]
public enum LicenseFeatures
{
    None = 0
}
