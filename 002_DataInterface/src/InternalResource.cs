/*
 * Gives writable views of ResourceInfo and ResourceHandler: each property pairs a setter with the
 * base's protected backing field. Loading code fills in the data through these views, and other
 * code reads it through the read-only base properties.
 */
using System.Collections.Generic;

public class InternalResourceInfo : ResourceInfo
{
    public string Directory
    {
        get { return DirectoryEntity; }
        set { DirectoryEntity = value; }
    }

    public string Name
    {
        get { return NameEntity; }
        set { NameEntity = value; }
    }

    public string AssetBundleName
    {
        get { return AssetBundleNameEntity ; }
        set { AssetBundleNameEntity = value; }
    }

    /// <summary>
    /// The list is stored by reference, so later changes to it show through both this view and the
    /// base one.
    /// </summary>
    public List<ResourceInfo> DependenciesList
    {
        get { return DependenciesListEntity; }
        set { DependenciesListEntity = value; }
    }

    public int Version
    {
        get { return VersionEntity; }
        set { VersionEntity = value; }
    }
}

/// <summary>
/// Because the class is sealed and internal, only this assembly can write handler state; the same
/// handler seen as a ResourceHandler exposes these fields read-only.
/// </summary>
internal sealed class InternalResourceHandler : ResourceHandler
{
    public ErrorCode Error
    {
        get { return ErrorCodeEntity; }
        set { ErrorCodeEntity = value; }
    }

    public string ErrorMsg
    {
        get { return ErrorMsgEntity; }
        set { ErrorMsgEntity = value; }
    }

    /// <summary>
    /// 资源加载句柄(Bundle对象或系统资源对象)
    /// </summary>
    public AssetResource AssetResource
    {
        // Leaving this null makes the base GetResource return null and UnLoadResource do nothing.
        get { return AssetResourceEntity; }
        set { AssetResourceEntity = value; }
    }

    public string Name
    {
        get { return NameEntity; }
        set { NameEntity = value; }
    }

    /// <summary>
    /// 依赖资源 加载句柄对象
    /// </summary>
    public List<ResourceHandler> Dependencies
    {
        get { return DependenciesEntity; }
        set { DependenciesEntity = value; }
    }
}
