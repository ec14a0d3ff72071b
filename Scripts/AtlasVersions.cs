using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// List of textures versions corresponding to os resolution
/// </summary>
[System.Serializable]
public class AtlasVersions
{
    /// <summary>
    /// Names of atlas variants for each resolution class.
    /// </summary>
    public string Master;
    public string SD;
    public string HD;
}

/// <summary>
/// List of font versions corresponding to os resolution
/// </summary>
[System.Serializable]
public class FontVersions
{
    /// <summary>
    /// Font assets for each resolution class.
    /// </summary>
    public UIFont Master;
    public UIFont SD;
    public UIFont HD;
}
