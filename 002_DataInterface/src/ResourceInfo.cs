/*
 * Describes a resource: its directory, name, containing asset bundle, dependencies and version.
 * The values come from protected fields that subclasses such as InternalResourceInfo set.
 */
using System.Collections.Generic;

public class ResourceInfo
{
    protected string DirectoryEntity;
    protected string NameEntity;
    protected string AssetBundleNameEntity;
    protected List<ResourceInfo> DependenciesListEntity;
    /// <summary>
    /// Unset fields read as null for the strings and the list, and as 0 for Version.
    /// </summary>
    protected int VersionEntity;

    public string Directory
    {
        get { return DirectoryEntity; }
    }

    public string Name
    {
        get { return NameEntity; }
    }

    public string AssetBundleName
    {
        get { return AssetBundleNameEntity; }
    }

    public List<ResourceInfo> DependenciesList
    {
        get { return DependenciesListEntity; }
    }

    public int Version
    {
        get { return VersionEntity; }
    }
}
