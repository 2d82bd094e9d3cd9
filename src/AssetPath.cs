/// <summary>
/// Holds the path constant used to locate the common atlas asset.
/// </summary>
public static class AssetPath
{
    public const string ATLAS_COMMON = "Atlases/Common/common";
}
