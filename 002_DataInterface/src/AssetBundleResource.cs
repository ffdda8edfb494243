/*
 * Wraps one named asset inside a loaded AssetBundle behind the AssetResource interface; it loads
 * the asset by name on request, and unloading frees the bundle but keeps objects already loaded
 * from it.
 */
using UnityEngine;

public class AssetBundleResource : AssetResource
{
    private readonly AssetBundle _assetBundle;
    private readonly string _name;

    public AssetBundleResource(AssetBundle bundle,string name)
    {
        _assetBundle = bundle;
        _name = name;
    }

    public Object GetResource()
    {
        return _assetBundle.Load(_name);
    }

    public void UnLoadResource()
    {
        _assetBundle.Unload(false);
    }
}
