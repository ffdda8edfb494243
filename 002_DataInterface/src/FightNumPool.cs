/*
 * Pools the digit objects behind floating damage, heal and power numbers and fight tips. Start
 * loads the group prefabs and creates initSize inactive digits. InitNumPool must load the sprite
 * sheet before any show call, because GetSprite reads _sprites. ShowNum and ShowFightTip build a
 * group, fill it with pooled digits through CreateFightNum, and the group returns them through
 * RecyleObj after its lifetime.
 */
using UnityEngine;
using System.Collections.Generic;
using NordeRen.Scripts.FightHandler;

/// <summary>
/// The value times 11 offsets the digit sprite index in ShowNum: damage1 0, damage2 11, heal 22,
/// power 33.
/// </summary>
public enum FightNumType {
	damage1,
	damage2,
	heal,
	power
}

public class FightNumPool : MonoBehaviour {
	
	public int initSize = 10;
	public string path = "Fight/Num/Bkg_num";
	public string numPrefabPath = "Fight/Num/Num";
	/// <summary>
	/// Extra gap added between digits on top of one sprite width.
	/// </summary>
	public float numSpace;
	
	private Sprite[] _sprites;
	// Fight Num Prefab
	private GameObject _numPrefab;
	private HashIDs _hashID;

	// Fight Group
	private Object _damageGroupPrefab;
	private Object _cDamageGroupPrefab;
	private Object _healGroupPrefab;
	private Object _powerGroupPrefab;
	private Object _fightTipGroupPrefab;

	// The number of actual fight num in the resources
	private int NumCount = 43;	
	private List<GameObject> _numSpawn = new List<GameObject>();
	
	private static FightNumPool _instance = null;

	/// <summary>
	/// When none is found, a new pool is created here, but its prefabs load only in its Start,
	/// which Unity runs later.
	/// </summary>
	public static FightNumPool Instance {
		get {

			if(!_instance) {
				_instance = FindObjectOfType(typeof (FightNumPool)) as FightNumPool;
				
				if (!_instance) {
					GameObject poolObject = new GameObject("FightNumPool");
					_instance = poolObject.AddComponent<FightNumPool>();
				}
			}
			return _instance;
		}
	}
	
	void Start() {
		_damageGroupPrefab = ResourceManager.Instance.LoadResource("Fight/Num/DamageNumGroup");
		_healGroupPrefab = ResourceManager.Instance.LoadResource("Fight/Num/HealNumGroup");
		_powerGroupPrefab = ResourceManager.Instance.LoadResource("Fight/Num/PowerNumGroup");
		_cDamageGroupPrefab = ResourceManager.Instance.LoadResource("Fight/Num/CriticalDamageNumGroup");
		_fightTipGroupPrefab = ResourceManager.Instance.LoadResource("Fight/Num/FightTipGroup");
	    _numPrefab = ResourceManager.Instance.LoadResource(numPrefabPath) as GameObject;
	    // CreateNumPool
		
		
	    for(int i = 0; i < initSize; ++i)
	    {
	        GameObject t = Instantiate(_numPrefab) as GameObject;
	        _numSpawn.Add(t);
			t.transform.parent = transform;
			t.SetActive(false);
			t.AddComponent<FightNum>();
	    }
	}
	
	public void InitNumPool() {
		_sprites = ResourceManager.Instance.LoadAll(path);
	}
	
	/// <summary>
	/// An index past the end gives null; calling before InitNumPool throws, because _sprites is
	/// still null.
	/// </summary>
	public Sprite GetSprite(int index) {
		if (index >= _sprites.Length) {
			return null;
		}
		return _sprites[index];
	}
	
	/// <summary>
	/// The digit is turned 180 degrees about Y and recorded in the group's NumList so the group can
	/// recycle it.
	/// </summary>
	private void CreateFightNum(FightNumGroup currentGroup, int numIndex, Vector3 position) {
		GameObject mNum;
		mNum = GetNumPooledObject();
		
		mNum.transform.parent = currentGroup.transform;
		mNum.transform.localPosition = position;
		mNum.transform.localScale = Vector3.one;
		mNum.transform.localRotation = Quaternion.Euler(0, 180, 0);
		FightNum fightNum = mNum.GetComponent<FightNum>();
		fightNum.CurrentSpriteRenderer.sprite = GetSprite(numIndex);
		currentGroup.NumList.Add(mNum);
	}

	/// <summary>
	/// Not pooled: the caller owns the returned object. Example: tipType value 2 uses sprite 45.
	/// </summary>
	public GameObject CreateStaticFightTip(Transform parent, FightTipType tipType, Vector3 position) {
		int numIndex = (int)tipType + NumCount;
		GameObject tip = new GameObject(tipType.ToString());
		tip.AddComponent<NcBillboard>();
		SpriteRenderer sr = tip.AddComponent<SpriteRenderer>();
		sr.sprite = GetSprite(numIndex);
		tip.AddComponent<FightStaticTip>();
		tip.transform.parent = parent;
		tip.transform.localPosition = position;
		tip.transform.localScale = new Vector3(1, 1, 1);
		tip.transform.localRotation = Quaternion.Euler(0, 0, 0);
		return tip;
	}
	
	public void ShowFightTip(FightTipType tipType, Vector3 position) {
		GameObject tip = Instantiate(_fightTipGroupPrefab) as GameObject;
		tip.name = tipType.ToString();
		tip.AddComponent<NcBillboard>();
		tip.transform.position = position;
		FightNumGroup group = tip.AddComponent<FightNumGroup>();
		
		int numIndex = (int)tipType + NumCount;
		CreateFightNum(group, numIndex, Vector3.zero);
	}
	
	public FightNumGroup CreateNumGroup(Object o, int n, Vector3 position, float scale) {
		GameObject prefab = o as GameObject;
		GameObject nums = Instantiate(prefab) as GameObject;
		nums.name = n.ToString();		
		nums.transform.localScale = prefab.transform.localScale * scale;
		nums.transform.position = position;
		
		FightNumGroup group = nums.AddComponent<FightNumGroup>();
		nums.AddComponent<NcBillboard>();
		
		return group;
	}
	
	/// <summary>
	/// width reserves one slot more than the digit count for the prefix, and layout starts at
	/// +width/2 and steps down. Example: n = 250, sprite width 0.3 and numSpace 0 give width 1.2;
	/// the damage1 prefix goes at 0.6, and the digits at 0.3, 0.0 and -0.3.
	/// </summary>
	public void ShowNum(int n, Vector3 position, FightNumType showType, float scale = 1) {
		FightNumGroup group = null;
		float width = 0;
		string digits = n.ToString();
		// Sprite 1's width serves as the slot width for every sprite.
		float width_fightNums = GetSprite(1).bounds.size.x;
		width = width_fightNums * (digits.Length + 1);
		
		float nextX = width / 2;		
		switch (showType) {
			case FightNumType.damage1:
				group = CreateNumGroup(_damageGroupPrefab, n, position, scale);
				CreateFightNum(group, 11, new Vector3(nextX, 0.0f, 0.0f));
				nextX = nextX - width_fightNums;
				break;
			case FightNumType.damage2:
				group = CreateNumGroup(_damageGroupPrefab, n, position, scale);
				// damage2 places two prefixes: sprite 54 a further 0.6 to the right, and sprite 22
				// in the first slot.
				CreateFightNum(group, 11 + NumCount, new Vector3(nextX + 0.6f, 0.0f, 0.0f));
				CreateFightNum(group, 22, new Vector3(nextX, 0, 0));
				nextX = nextX - width_fightNums;
				break;
				
			case FightNumType.heal:
				group = CreateNumGroup(_healGroupPrefab, n, position, scale);
				CreateFightNum(group, 0, new Vector3(nextX, 0.0f, 0.0f));
				nextX = nextX - width_fightNums;
				break;
				
			case FightNumType.power:
				group = CreateNumGroup(_powerGroupPrefab, n, position, scale);
				// The power icon, sprite 53, sits 0.28 higher at x = 0; sprite 33 takes the first
				// slot.
				CreateFightNum(group, 10 + NumCount, new Vector3(0, 0.28f, 0.0f));
				CreateFightNum(group, 33, new Vector3(nextX, 0.0f, 0.0f));
				nextX = nextX - width_fightNums;
				break;
				
			default:
				group = CreateNumGroup(_damageGroupPrefab, n, position, scale);
				break;
		}
		
		for (int i = 0; i < digits.Length; ++i) {
			// Example: digit '7' in heal gives 7 + 1 + 2 * 11 = 30.
			int numIndex = (int)(digits[i]) - (int)('0') + 1 + (int)showType * 11;
			
			CreateFightNum(group, numIndex, new Vector3(nextX, 0.0f, 0.0f));
			nextX = nextX - width_fightNums - numSpace;
		}
	}
	
	/// <summary>
	/// Scans from the end so RemoveAt does not skip entries, drops destroyed objects, and reuses
	/// the first inactive one after resetting its colour to opaque white and its curve animation.
	/// When none is free, a new digit is created and added to the pool.
	/// </summary>
	private GameObject GetNumPooledObject()
    {
		int numCount = _numSpawn.Count;
        for (int i = numCount - 1; i >= 0; --i)
        {
			if (_numSpawn[i] == null) {
				_numSpawn.RemoveAt(i);
			}
			else if (!_numSpawn[i].activeInHierarchy)
            {
				_numSpawn[i].SetActive(true);
				SpriteRenderer sr = _numSpawn[i].GetComponent<SpriteRenderer>();
				if (sr != null) {
					sr.material.SetColor("_Color", new Color(1.0f, 1.0f, 1.0f, 1.0f));
				}
				NcCurveAnimation nca = _numSpawn[i].GetComponent<NcCurveAnimation>();
				if (nca != null) {
					nca.ResetAnimation();
				}
	            return _numSpawn[i];
	        }
	    }
        
		GameObject mObject = Instantiate(_numPrefab) as GameObject;
		mObject.transform.parent = transform;
		_numSpawn.Add(mObject);
		mObject.AddComponent<FightNum>();
		mObject.SetActive(true);
		return mObject;
    }
	
	/// <summary>
	/// Reparenting before deactivation keeps the object alive when its group is destroyed.
	/// </summary>
	public void RecyleObj(GameObject obj) {
		if (obj != null) {
			obj.transform.parent = transform;
			obj.SetActive(false);
		}
	}
	
	/// <summary>
	/// Also destroys digits still shown in groups; later requests then create fresh objects.
	/// </summary>
	public void ClearPool() {
		for (int i = 0; i < _numSpawn.Count; ++i) {
			Destroy(_numSpawn[i]);
		}
		_numSpawn.Clear();
	}
}
