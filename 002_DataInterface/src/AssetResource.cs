/// <summary>
/// Contract for an object that returns its Unity asset and can unload it.
/// </summary>
public interface AssetResource
{
    UnityEngine.Object GetResource();
    void UnLoadResource();
}
