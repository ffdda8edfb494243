/*
 * Forwards every IResourceProxy call unchanged: asset and script loads go to the ResourceManager
 * instance, CSV, JSON, skill and string streams to ResourceManager's static methods, and runtime
 * lookups to the ResourceLoader instance.
 */
using System.IO;
using UnityEngine;

/// <summary>
/// IResourceProxy for the 001 screens, backed by ResourceManager and ResourceLoader.
/// </summary>
public class ResourceProxy : IResourceProxy
{
	/// <summary>
	/// Object here is UnityEngine.Object, since System is not imported.
	/// </summary>
	public Object LoadResource(string resName)
	{
		return ResourceManager.Instance.LoadResource(resName);
	}

	public Sprite[] LoadAll(string resName)
	{
		return ResourceManager.Instance.LoadAll(resName);
	}

	/// <summary>
	/// IsEncrypt is passed through as given; callers that omit it get false.
	/// </summary>
	public Stream LoadCsv(string resName, bool IsEncrypt = false)
	{
		return ResourceManager.LoadCsv(resName, IsEncrypt);
	}

	public string LoadJson(string resName)
	{
		return ResourceManager.LoadJson(resName);
	}

	public Stream LoadSkill(string resName)
	{
		return ResourceManager.LoadSkill(resName);
	}

	public Stream LoadString(string resName)
	{
		return ResourceManager.LoadString(resName);
	}

	public void LoadScript(GameObject go, string typeName)
	{
		ResourceManager.Instance.LoadScript(go, typeName);
	}

	public void LoadScript(GameObject go, string typeName, string methodName, params object[] parameters)
	{
		ResourceManager.Instance.LoadScript(go, typeName, methodName, parameters);
	}

	public Object GetResourceInRuntime(string path)
	{
		return ResourceLoader.Instance.GetResourceInRuntime(path);
	}
}
