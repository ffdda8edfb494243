/*
 * Lazily created singleton component that sends resource loads through a swappable provider, with
 * the default provider as fallback, and gets atlases from prefabs.
 */
using System;
using UnityEngine;

public class dfResourceLoader : MonoBehaviour {


	private static dfResourceLoader _instance;
	private IDFGetResource _impl;

	public static dfResourceLoader Instance
	{
		get
		{
			if (_instance == null)
			{
				// Reuse a loader already in the scene before creating one that survives scene
				// loads.
				_instance = FindObjectOfType<dfResourceLoader>();
				if (_instance != null)
					return _instance;
				
				GameObject go = new GameObject("dfResourceLoader");
				DontDestroyOnLoad(go);
				_instance = go.AddComponent<dfResourceLoader>();
			}
			
			return _instance;
		}
	}

	public IDFGetResource Impl
	{
		get { 
			// Falls back to the default provider on first use if none was assigned.
			if(_impl == null)
			{
				_impl = new dfResourceDefaultImpl();
				Debug.LogWarning("use default get resource impl");
			}
			return _impl; 
		}
		set { 
			if(value != _impl)
				_impl = value; 
		}
	}

	public UnityEngine.Object LoadResource(string path)
	{
		return Impl.LoadResourceAtPath (path);
	}

	public dfAtlas LoadAtlas(string atlasName)
	{
		if (atlasName == null || atlasName.Length <= 0)
			return null;	
		
		dfAtlas atlas = null;
		// Name "Main" loads "AtlasPrefab/Main"; null results if that is no GameObject or lacks
		// dfAtlas.
		var go = LoadResource("AtlasPrefab/" + atlasName) as GameObject;
		if (go != null) 
		{
			atlas = go.GetComponent<dfAtlas>();
		}
		return atlas;
	}

	void OnApplicationQuit()
	{
		Destroy (this.gameObject);
	}
}
