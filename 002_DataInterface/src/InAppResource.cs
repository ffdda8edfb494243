/*
 * Loads an asset from a Resources folder, stripping the file extension first because
 * Resources.Load takes paths without one.
 */
using UnityEngine;

public class InAppResource : AssetResource
{
    public InAppResource(string path)
    {
        _path = path;
        var index = _path.LastIndexOf('.');
        // E.g. "UI/icon.png" becomes "UI/icon"; a path with no dot is used as it is.
        _loadPath = index == -1 ? _path : _path.Substring(0, index);
    }

    private readonly string _path;
    private string _loadPath;

    private Object loadObj;

    public Object GetResource()
    {
        loadObj = Resources.Load(_loadPath);
        return loadObj;
    }

    public void UnLoadResource()
    {
        Resources.UnloadUnusedAssets();
    }
}
