/*
 * Gives a read-only view of a resource load: error state, name, dependency handles and an
 * AssetResource that does the actual work. GetResource and UnLoadResource forward to that
 * AssetResource and act as if nothing is loaded when none is set. Subclasses write the protected
 * fields.
 */
using System.Collections.Generic;
using UnityEngine;

public class ResourceHandler
{
    protected ErrorCode ErrorCodeEntity;
    protected string ErrorMsgEntity;
  
    protected AssetResource AssetResourceEntity;

    protected string NameEntity;

    protected List<ResourceHandler> DependenciesEntity;

    /// <summary>
    /// Member order sets the values from Prepare = 0 to Success = 5, so an unset ErrorCodeEntity
    /// reads as Prepare.
    /// </summary>
    public enum ErrorCode
    {
        Prepare,
        Loading,
        LoadFailed,
        MissingFile,
        MissingMeta,
        Success
    }

    public ErrorCode Error
    {
        get { return ErrorCodeEntity; }
    }

    public string ErrorMsg
    {
        get { return ErrorMsgEntity; }
    }

    public string Name
    {
        get { return NameEntity; }
    }

    public List<ResourceHandler> Dependencies
    {
        get { return DependenciesEntity; }
    }

    public Object GetResource()
    {
        // Returns null while no AssetResource is set.
        return AssetResourceEntity == null ? null : AssetResourceEntity.GetResource();
    }

    public void UnLoadResource()
    {
        if (AssetResourceEntity == null)
        {
            return;
        }
        AssetResourceEntity.UnLoadResource();
    }

}
