/*
 * Plays the reveal of up to three recruited heroes in a 3D view under a UI panel. Create, after
 * hiding the recruit hall, or CreateFromOther, after swapping in the tavern lightmap and building
 * its own view, adds the RecruitedPanel prefab and calls Init. Init fills the name plates, spawns
 * the hero models with foot effects, and starts the PlayAttack coroutines, which stagger a
 * PlayAttack2 per hero: a light effect, then the attack animation, then the name plate.
 * EndHeroShow runs after the last hero or on a Screen click; it stops every coroutine, snaps all
 * heroes to their final state and shows Confirm, whose Clear closes the panel. OnDestroy then
 * removes the models, restores the lightmaps and refreshes the screens underneath.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
public class RecruitShowUIHandle : MonoBehaviour
{
	private enum eCtlTags
	{
		Confirm,
		Screen
	}

	/// <summary>
	/// Matches the length 3 of every per-hero array below; Init clamps the hero count to 3.
	/// </summary>
	private const int _MaxCount = 3;

	private const string _LayerGUIShow = "FightUI";

	private const string _LayerModelHide = "Default";

	private const string _LayerModelShow = "UI";

	public const string LightEffectPath = "Effect/choujiang/Scene_Cj_1";

	private const float _HeroScale = 0.65f;

	private const float _HeroPosY = -0.56f;

	private const float _HeroPosZ = -4f;

	private const float _HeroPosZHide = 0f;

	private const float _HeroRotationY = 90f;

	private const float _DelayStartShow = 0.4f;

	private const float _DelayEndShow = 0.3f;

	private const float _DelayLight = 0.6f;

	private const float _DelayAnimation = 2.3f;

	private dfControl _btnConfirm;

	private dfControl _btnScreen;

	private dfSprite[] _sprNameBkg = new dfSprite[3];

	private dfSprite[] _sprQuality = new dfSprite[3];

	private dfLabel[] _lblName = new dfLabel[3];

	private GameObject[] _heroGos = new GameObject[3];

	private HeroModel[] _heroModels = new HeroModel[3];

	/// <summary>
	/// Set when a hero's PlayAttack2 starts, so the several PlayAttack coroutines that run the same
	/// schedule start each hero at most once.
	/// </summary>
	private bool[] _heroShown = new bool[3];

	private List<GameObject> _effectGos = new List<GameObject>();

	private GameObject[] _footEffectGos = new GameObject[3];

	private GameObject[] _lightEffectGos = new GameObject[3];

	/// <summary>
	/// True when opened through CreateFromOther; Clear then tears down the whole view, and
	/// OnDestroy skips the tutorial step.
	/// </summary>
	private bool _fromOther;

	/// <summary>
	/// Guards EndHeroShow so that both a Screen click and the end of the last hero's show cannot
	/// run it twice.
	/// </summary>
	private bool _endHeroShow;

	/// <summary>
	/// Every coroutine that Init and PlayAttack start, kept so EndHeroShow can stop them all when
	/// the show is skipped.
	/// </summary>
	private List<IEnumerator> _coroutines = new List<IEnumerator>();

	/// <summary>
	/// Boxed hero type ids; each element is cast with (int), so it must hold int values, as the
	/// List&lt;int&gt; from CreateFromOther does.
	/// </summary>
	private IList _heroList;

	private string _gratulateEffectPath = "Effect/choujiang/UI_Choujiang_2";

	private Vector3 _gratulateEffectPosition = new Vector3(-0f, 0.7f, -3f);

	private Vector3 _gratulateEffectRotation = new Vector3(0f, 0f, 0f);

	private Vector3 _gratulateEffectScale = new Vector3(1f, 1f, 1f);

	private int _heroCount;

	/// <summary>
	/// These three tables are keyed by hero count, 1 to 3, and indexed by slot; the constructor
	/// fills them.
	/// </summary>
	private readonly Dictionary<int, float[]> _infoPosXs;

	private readonly Dictionary<int, float[]> _heroPosXs;

	private readonly Dictionary<int, Vector3[]> _heroRotations;

	private Dictionary<RecruitShowUIHandle.eCtlTags, dfControl> _clickCtls;

	/// <summary>
	/// Lightmaps that were active before CreateFromOther swapped in the tavern lightmap; OnDestroy
	/// puts them back and sets this field to null.
	/// </summary>
	private static LightmapData[] mainCityMap;

	/// <summary>
	/// Keyed by CortegeConfig.quality; Init indexes these tables directly, so a quality outside 1
	/// to 4 throws KeyNotFoundException.
	/// </summary>
	public static readonly Dictionary<int, string> NameBkgSpriteNames = new Dictionary<int, string>
	{

		{
			1,
			"name_1"
		},

		{
			2,
			"name_2"
		},

		{
			3,
			"name_3"
		},

		{
			4,
			"name_4"
		}
	};

	public static readonly Dictionary<int, string> QualitySpriteNames = new Dictionary<int, string>
	{

		{
			1,
			"jia"
		},

		{
			2,
			"yi"
		},

		{
			3,
			"bing"
		},

		{
			4,
			"ding"
		}
	};

	public static readonly Dictionary<int, string> FootEffectPaths = new Dictionary<int, string>
	{

		{
			1,
			"Effect/choujiang/Scene_Cj_1_3"
		},

		{
			2,
			"Effect/choujiang/Scene_Cj_1_2"
		},

		{
			3,
			"Effect/choujiang/Scene_Cj_1_4"
		},

		{
			4,
			"Effect/choujiang/Scene_Cj_1_4"
		}
	};

	public static readonly Vector3 FootEffectPosition = new Vector3(0f, 0f, 0f);

	public static readonly Vector3 FootEffectRotation = new Vector3(0f, 0f, 0f);

	public static readonly Vector3 FootEffectScale = new Vector3(1.7f, 1.7f, 1.7f);

	public static readonly Vector3 LightEffectPosition = new Vector3(0f, 0f, 0f);

	public static readonly Vector3 LightEffectRotation = new Vector3(0f, 90f, 0f);

	public static readonly Vector3 LightEffectScale = new Vector3(1f, 1f, 1f);

	/// <summary>
	/// Types listed here hold their attack longer than the default; GetDelayAnimation returns 2.3
	/// seconds for any type not listed.
	/// </summary>
	private static Dictionary<int, float> _extraDelayAnimations = new Dictionary<int, float>
	{

		{
			110012014,
			4.5f
		}
	};

	/// <summary>
	/// Example: with two heroes the name plates sit at x 306 and 766 and the models at x -1.04 and
	/// 0.245, turned 80 and 100 degrees about Y.
	/// </summary>
	public RecruitShowUIHandle()
	{
		Dictionary<int, float[]> posXsByCount = new Dictionary<int, float[]>();
		posXsByCount.Add(1, new float[]
		{
			536f
		});
		posXsByCount.Add(2, new float[]
		{
			306f,
			766f
		});
		posXsByCount.Add(3, new float[]
		{
			146f,
			536f,
			925f
		});
		this._infoPosXs = posXsByCount;
		posXsByCount = new Dictionary<int, float[]>();
		posXsByCount.Add(1, new float[]
		{
			-0.4f
		});
		posXsByCount.Add(2, new float[]
		{
			-1.04f,
			0.245f
		});
		posXsByCount.Add(3, new float[]
		{
			-1.48f,
			-0.4f,
			0.68f
		});
		this._heroPosXs = posXsByCount;
		Dictionary<int, Vector3[]> rotationsByCount = new Dictionary<int, Vector3[]>();
		rotationsByCount.Add(1, new Vector3[]
		{
			new Vector3(0f, 90f, 0f)
		});
		rotationsByCount.Add(2, new Vector3[]
		{
			new Vector3(0f, 80f, 0f),
			new Vector3(0f, 100f, 0f)
		});
		rotationsByCount.Add(3, new Vector3[]
		{
			new Vector3(0f, 70f, 0f),
			new Vector3(0f, 90f, 0f),
			new Vector3(0f, 105f, 0f)
		});
		this._heroRotations = rotationsByCount;
		this._clickCtls = new Dictionary<RecruitShowUIHandle.eCtlTags, dfControl>();
	}

	/// <summary>
	/// Both controls carry their enum in Tag and share CtlClickHandler; Confirm stays hidden until
	/// EndHeroShow, so until then only Screen can end the show.
	/// </summary>
	private void Awake()
	{
		Dictionary<RecruitShowUIHandle.eCtlTags, string> ctlPaths = new Dictionary<RecruitShowUIHandle.eCtlTags, string>
		{

			{
				RecruitShowUIHandle.eCtlTags.Confirm,
				"UI/Confirm"
			},

			{
				RecruitShowUIHandle.eCtlTags.Screen,
				"Screen"
			}
		};
		GameObject panelGo = base.gameObject;
		foreach (KeyValuePair<RecruitShowUIHandle.eCtlTags, string> ctlPath in ctlPaths)
		{
			dfControl clickCtl = panelGo.FindCtl(ctlPath.Value);
			clickCtl.Tag = ctlPath.Key;
			clickCtl.Click += new MouseEventHandler(this.CtlClickHandler);
			this._clickCtls.Add(ctlPath.Key, clickCtl);
		}
		this._btnConfirm = this._clickCtls[RecruitShowUIHandle.eCtlTags.Confirm];
		this._btnScreen = this._clickCtls[RecruitShowUIHandle.eCtlTags.Screen];
		this._btnConfirm.SetVisible(false);
	}

	private void Init(GameObject viewGo, IList heroList, bool fromOther = false)
	{
		this._heroList = heroList;
		this._fromOther = fromOther;
		// The gratulate effect is placed under UI/Gratulate at the origin, on the FightUI layer.
		GameObject gratulateEffectGo = GameObjectExtensions.Create(this._gratulateEffectPath);
		GameObject gratulateGo = base.gameObject.FindGo("UI/Gratulate");
		gratulateGo.AddChild(gratulateEffectGo);
		gratulateEffectGo.SetLocalPosition(Vector3.zero);
		gratulateEffectGo.SetLocalRotation(this._gratulateEffectRotation);
		gratulateEffectGo.SetLocalScale(this._gratulateEffectScale);
		gratulateEffectGo.SetLayerRecursively("FightUI");
		GameObject panelRootGo = base.gameObject;
		// All three plates are looked up and hidden, including slots that get no hero, so unused
		// plates stay invisible.
		for (int i = 0; i < 3; i++)
		{
			this._sprNameBkg[i] = (panelRootGo.FindCtl(string.Format("UI/HeroInfo/Info{0}", i + 1)) as dfSprite);
			this._sprNameBkg[i].SetVisible(false);
			GameObject nameBkgGo = this._sprNameBkg[i].gameObject;
			this._sprQuality[i] = (nameBkgGo.FindCtl("Quality") as dfSprite);
			this._lblName[i] = (nameBkgGo.FindCtl("Name") as dfLabel);
		}
		// More than three ids are cut to three. An empty list fills no slot and starts no
		// coroutine, so then only a Screen click reaches EndHeroShow.
		this._heroCount = Math.Min(heroList.Count, 3);
		for (int j = 0; j < this._heroCount; j++)
		{
			int heroTypeId = (int)heroList[j];
			CortegeConfig cortegeConfig = CortegeProperty.GetCortegeConfig(heroTypeId);
			this._sprQuality[j].SetSpriteName(RecruitShowUIHandle.QualitySpriteNames[cortegeConfig.quality]);
			this._lblName[j].SetText(CommonUtil.GetObjectName(4, heroTypeId));
			this._sprNameBkg[j].SetSpriteName(RecruitShowUIHandle.NameBkgSpriteNames[cortegeConfig.quality]);
			this._sprNameBkg[j].SetRelativePositionX(this._infoPosXs[this._heroCount][j]);
			// The model is parented to viewGo rather than to this panel; OnDestroy destroys each
			// model explicitly.
			this._heroGos[j] = HeroModel.CreateCharByTypeID(heroTypeId, out this._heroModels[j]);
			viewGo.AddChild(this._heroGos[j]);
			this._heroGos[j].SetLocalPosition(this._heroPosXs[this._heroCount][j], -0.56f, -4f);
			this._heroGos[j].SetLocalRotation(this._heroRotations[this._heroCount][j]);
			this._heroGos[j].SetLocalScale(0.65f, 0.65f, 0.65f);
			// The foot effect is a child of the model so it moves with it; its path depends on
			// quality, and qualities 3 and 4 share one effect.
			GameObject footEffectGo = GameObjectExtensions.Create(RecruitShowUIHandle.FootEffectPaths[cortegeConfig.quality]);
			this._heroGos[j].AddChild(footEffectGo);
			footEffectGo.SetLocalPosition(RecruitShowUIHandle.FootEffectPosition);
			footEffectGo.SetLocalRotation(RecruitShowUIHandle.FootEffectRotation);
			footEffectGo.SetLocalScale(RecruitShowUIHandle.FootEffectScale);
			this._footEffectGos[j] = footEffectGo;
			// One PlayAttack starts per hero, but each walks every slot, and _heroShown keeps any
			// hero from being started twice.
			IEnumerator attackCoroutine = this.PlayAttack();
			this._coroutines.Add(attackCoroutine);
			base.StartCoroutine(attackCoroutine);
		}
	}

	/// <summary>
	/// Uses the hero's slot rotation instead of LightEffectRotation, so the light faces the same
	/// way as the model.
	/// </summary>
	private void AddLightEffect(int i)
	{
		GameObject lightEffectGo = GameObjectExtensions.Create("Effect/choujiang/Scene_Cj_1");
		this._heroGos[i].AddChild(lightEffectGo);
		lightEffectGo.SetLocalPosition(RecruitShowUIHandle.LightEffectPosition);
		lightEffectGo.SetLocalRotation(this._heroRotations[this._heroCount][i]);
		lightEffectGo.SetLocalScale(RecruitShowUIHandle.LightEffectScale);
		lightEffectGo.SetLayerRecursively("UI");
		this._lightEffectGos[i] = lightEffectGo;
	}

	/// <summary>
	/// Gap between hero starts. PlayAttack2 shows the plate 0.6 s plus the animation delay after it
	/// starts, so the next hero begins 0.2 s after the previous plate appears; the default gives
	/// 0.8 + 2.3 = 3.1 s.
	/// </summary>
	private float GetDelayHeroTotal(int typeId)
	{
		return 0.8f + RecruitShowUIHandle.GetDelayAnimation(typeId);
	}

	public static float GetDelayAnimation(int typeId)
	{
		if (RecruitShowUIHandle._extraDelayAnimations.ContainsKey(typeId))
		{
			return RecruitShowUIHandle._extraDelayAnimations[typeId];
		}
		return 2.3f;
	}

	/// <summary>
	/// With three default heroes: hero 0 starts at 0.4 s, hero 1 at 3.5 s and hero 2 at 6.6 s; the
	/// last plate appears at 9.5 s and EndHeroShow runs at 9.8 s. The loop stops at the first slot
	/// without a model.
	/// </summary>
	private IEnumerator PlayAttack()
	{
		yield return new WaitForSeconds(0.4f);
		for (int i = 0; i < 3; i++)
		{
			if (this._heroModels[i] == null)
			{
				break;
			}
			if (!this._heroShown[i])
			{
				this._heroShown[i] = true;
				IEnumerator crt = this.PlayAttack2(i);
				this._coroutines.Add(crt);
				base.StartCoroutine(crt);
			}
			// The wait runs even when another PlayAttack already started this hero, which keeps
			// every copy on the same schedule.
			yield return new WaitForSeconds(this.GetDelayHeroTotal((int)this._heroList[i]));
		}
		yield break;
	}

	private IEnumerator PlayAttack2(int i)
	{
		Print.Pf("Show Hero={0}, time={1}", new object[]
		{
			i,
			Time.time
		});
		// The light effect comes first; 0.6 s later the model moves to the UI layer and attacks,
		// while its foot effect stays on Default until the animation delay ends.
		this.AddLightEffect(i);
		yield return new WaitForSeconds(0.6f);
		this._heroGos[i].SetLayerRecursively("UI");
		this._footEffectGos[i].SetLayerRecursively("Default");
		this._heroModels[i].PlayAnimation(eHeroAnimationType.AT_attack1);
		yield return new WaitForSeconds(RecruitShowUIHandle.GetDelayAnimation((int)this._heroList[i]));
		this._sprNameBkg[i].SetVisible(true);
		this._footEffectGos[i].SetLayerRecursively("UI");
		// Only the last slot ends the show, 0.3 s after its plate appears.
		if (i == this._heroCount - 1)
		{
			yield return new WaitForSeconds(0.3f);
			this.EndHeroShow();
		}
		yield break;
	}

	private void EndHeroShow()
	{
		if (this._endHeroShow)
		{
			return;
		}
		this._endHeroShow = true;
		// Stopping every stored coroutine cancels heroes not yet shown; the loop below then puts
		// each present hero into its final state whether or not its show ran.
		foreach (IEnumerator current in this._coroutines)
		{
			if (current != null)
			{
				base.StopCoroutine(current);
			}
		}
		for (int i = 0; i < this._heroCount; i++)
		{
			if (!(this._heroModels[i] == null))
			{
				this._sprNameBkg[i].SetVisible(true);
				this._heroGos[i].SetLayerRecursively("UI");
				// Heroes whose PlayAttack2 never ran have no light effect yet.
				if (this._lightEffectGos[i] != null)
				{
					this._lightEffectGos[i].SetLayerRecursively("Default");
				}
				this._heroModels[i].StopAnimation();
			}
		}
		this._btnConfirm.SetVisible(true);
		// With Screen hidden, Confirm is the only way to close, through Clear.
		this._btnScreen.SetVisible(false);
	}

	private void CtlClickHandler(dfControl ctl, dfMouseEventArgs mouseEvent)
	{
		// Tag holds the enum set in Awake, unboxed through int.
		RecruitShowUIHandle.eCtlTags ctlTag = (RecruitShowUIHandle.eCtlTags)((int)ctl.Tag);
		Print.P(new object[]
		{
			"CtlClickHandler",
			ctlTag
		});
		switch (ctlTag)
		{
		case RecruitShowUIHandle.eCtlTags.Confirm:
			this.Clear();
			break;
		case RecruitShowUIHandle.eCtlTags.Screen:
			this.EndHeroShow();
			break;
		}
	}

	private void OnDestroy()
	{
		foreach (dfControl clickCtl in this._clickCtls.Values)
		{
			clickCtl.Click -= new MouseEventHandler(this.CtlClickHandler);
		}
		GameObject[] heroGos = this._heroGos;
		for (int i = 0; i < heroGos.Length; i++)
		{
			GameObject heroGo = heroGos[i];
			if (heroGo != null)
			{
				UnityEngine.Object.Destroy(heroGo);
			}
		}
		foreach (GameObject effectGo in this._effectGos)
		{
			UnityEngine.Object.Destroy(effectGo);
		}
		// The screens behind the panel are refreshed only when their instances exist.
		if (RecruitHeroUIHandle.Instance != null)
		{
			RecruitHeroUIHandle.Instance.RefreshUI(RecruitHeroUIHandle.Instance._focusedSlotIndex, true, true, true);
		}
		if (ZhenYingZhaoJiangRushShow.Instance != null)
		{
			ZhenYingZhaoJiangRushShow.Instance.ShowCortege();
		}
		if (!this._fromOther)
		{
			Tutorial.GetInstance().ProcessTutorial(51, null, null, null);
		}
		// Restores the lightmaps saved by CreateFromOther and clears the field, so a later destroy
		// does not restore them again.
		if (RecruitShowUIHandle.mainCityMap != null)
		{
			LightmapSettings.lightmaps = RecruitShowUIHandle.mainCityMap;
			RecruitShowUIHandle.mainCityMap = null;
		}
		QuestUIHandle.PopComplete();
	}

	private void Clear()
	{
		// Opened from another screen, the whole view made by CreateFromOther is removed; otherwise
		// only this panel is destroyed and the recruit hall UI that Create hid is shown again.
		if (this._fromOther)
		{
			ViewController.DestroyView();
		}
		else
		{
			GameObjectExtensions.Destroy(base.gameObject, false);
			RecruitHeroUIHandle.Instance.ShowUI();
			GetChuanCai.ShowNewChuanCai();
		}
		QuestUIHandle.PopComplete();
	}

	public static void Create(GameObject rootGo, GameObject viewGo, IList heroList)
	{
		// Requires RecruitHeroUIHandle.Instance to exist; Clear shows its UI again and OnDestroy
		// refreshes it.
		RecruitHeroUIHandle.Instance.HideHeros();
		RecruitHeroUIHandle.Instance.HideUI();
		dfControl panelCtl = rootGo.GetdfControl().AddPrefabWithPosition("UIPanel/JiuGuan/RecruitedPanel", new Vector3(0f, 0f, 0f));
		RecruitShowUIHandle recruitShowUIHandle = panelCtl.AddComponent<RecruitShowUIHandle>();
		recruitShowUIHandle.Init(viewGo, heroList, false);
	}

	public static void CreateFromOther(List<int> heroList)
	{
		// Saves the current lightmaps in the static field, then installs one lightmap whose far
		// map comes from the tavern texture; OnDestroy restores the saved set.
		RecruitShowUIHandle.mainCityMap = LightmapSettings.lightmaps;
		LightmapData[] jiuguanLightmaps = new LightmapData[1];
		for (int i = 0; i < jiuguanLightmaps.Length; i++)
		{
			jiuguanLightmaps[i] = new LightmapData();
			Texture2D lightmapFar = ResourceManager.Instance.LoadResource("Bkg/Texture/JiuGuan/LightmapFar-0") as Texture2D;
			jiuguanLightmaps[i].lightmapFar = lightmapFar;
		}
		LightmapSettings.lightmaps = jiuguanLightmaps;
		GameObject jiuguanViewGo = ViewController.CreateView("UIPanel/JiuGuan/jiuguan_view", null);
		GameObject modelCameraGo = GameObjectExtensions.FindGo(jiuguanViewGo, "Model Camera");
		// A ModelCameraSetting is added only when the camera has none.
		if (null == modelCameraGo.GetComponent<ModelCameraSetting>())
		{
			modelCameraGo.AddComponent<ModelCameraSetting>();
		}
		GameObject bkgGo = GameObjectExtensions.Create("UIPanel/JiuGuan/JiuGuanBkg");
		jiuguanViewGo.AddChild(bkgGo);
		GameObject rootGo = GameObjectExtensions.FindGo(bkgGo, "RootPanel");
		// The panel goes under the background's RootPanel after Shine/Info is hidden, and Init
		// gets fromOther true.
		GameObjectExtensions.FindCtl(rootGo, "Shine/Info").SetVisible(false);
		dfControl panelCtl = rootGo.GetdfControl().AddPrefabWithPosition("UIPanel/JiuGuan/RecruitedPanel", new Vector3(0f, 0f, 0f));
		RecruitShowUIHandle recruitShowUIHandle = panelCtl.AddComponent<RecruitShowUIHandle>();
		recruitShowUIHandle.Init(jiuguanViewGo, heroList, true);
	}
}
