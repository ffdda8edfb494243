/*
 * Wraps a spawned character prefab: finds its animator under the Model child and up to four
 * optional part renderers, then drives animation triggers, face textures, shader and colour swaps,
 * layer changes and tap input through them. The static factories load the prefab, add this
 * component, attach a shadow and set ResourceID. ResourceID must be set before Start, because
 * Start loads the Normal face from a path built from it. Face textures are loaded once per face
 * and cached. Tapping works only while canTap is true: Update then adds a box collider once, and
 * TouchedModel passes the int tag to touchedHandle.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class HeroModel : MonoBehaviour
{
    /// <summary>
    /// Gates both tap handling in TouchedModel and the lazy collider creation in Update; the
    /// collider is added on the first frame this is true and is kept after that.
    /// </summary>
    public bool canTap;

    /// <summary>
    /// Set by CreateByTypeID and CreateByResourceID; SetLayer moves it to the same layer when it is
    /// not null.
    /// </summary>
    public GameObject shadow;

    /// <summary>
    /// Value handed to touchedHandle when the model is tapped; it is a plain int, separate from the
    /// string tag that Unity components carry.
    /// </summary>
    public int tag;

    private Animator _animator;

    private Transform _model;

    private HashIDs _hashID;

    private Renderer _faceRenderer;

    private Renderer _bodyRenderer;

    private Renderer _weaponRenderer;

    private Renderer _hairRenderer;

    /// <summary>
    /// Created on the first lookup and filled only with textures that actually loaded.
    /// </summary>
    private Dictionary<FaceConfig, Texture> faceTextureDict;

    private int[] _triggers;

    /// <summary>
    /// True once this object has a BoxCollider, either found in Start or added by Update, so Update
    /// never adds a second one.
    /// </summary>
    private bool isColliderAdded = false;

    private bool _startMove;

    public TouchedModelEventHandle touchedHandle { get; set; }

    public int ResourceID { get; set; }

    public Animator CurrentAnimator
    {
        get
        {
            return _animator;
        }
    }

    private void Awake()
    {
        // Requires a child named Model, since the animator is taken from it; a missing Animator is
        // logged but not treated as fatal.
        _model = transform.Find("Model");
        _animator = _model.gameObject.GetComponent<Animator>();
        if (null == _animator)
            Debug.LogError("Can't find animator");
        _hashID = HashIDs.Instance;

        // The order here fixes the indexes PlayAnimation(int) uses: 0 is attackTrigger, 1
        // castTrigger, 2 attackTrigger2, then castTrigger2 to castTrigger4.
        _triggers = new int[] { _hashID.attackTrigger, _hashID.castTrigger, _hashID.attackTrigger2, _hashID.castTrigger2, _hashID.castTrigger3, _hashID.castTrigger4 };

        // Each renderer is optional and stays null when its child is not found, which the renderer
        // methods below check before use.
        GameObject bodyObj = gameObject.FindGoRecursive("body");
        if (bodyObj != null)
        {
            _bodyRenderer = bodyObj.GetComponent<Renderer>();
        }

        GameObject faceObj = gameObject.FindGoRecursive("face");
        if (faceObj != null)
        {
            _faceRenderer = faceObj.GetComponent<Renderer>();
        }

        GameObject weaponObj = gameObject.FindGoRecursive("wuqi");
        if (weaponObj != null)
        {
            _weaponRenderer = weaponObj.GetComponent<Renderer>();
        }

        GameObject hairObj = gameObject.FindGoRecursive("hair");
        if (hairObj != null)
        {
            _hairRenderer = hairObj.GetComponent<Renderer>();
        }
    }

    // Use this for initialization
    void Start()
    {
        // AddComponent runs Awake at once but Start only before the next frame, so the factories
        // have already set ResourceID, which the Normal face path needs.
        isColliderAdded = GetComponent<BoxCollider>() != null;
        SetFace(FaceConfig.Normal);
    }

    /// <summary>
    /// WebGL有问题，Unlit/Texture can't find
    /// </summary>
    public void UnlitTexture()
    {
        // Applies the shader to all four part renderers, hair included; if Unity cannot find it,
        // nothing changes and an error is logged.
        Shader unlitTexture = Shader.Find("Unlit/Texture");
        if (unlitTexture != null)
        {
            if (_faceRenderer != null) _faceRenderer.material.shader = unlitTexture;
            if (_bodyRenderer != null) _bodyRenderer.material.shader = unlitTexture;
            if (_weaponRenderer != null) _weaponRenderer.material.shader = unlitTexture;
            if (_hairRenderer != null) _hairRenderer.material.shader = unlitTexture;
        }
        else
        {
            Debug.LogError("can't find Unlit/Texture");
        }
    }

    public void SetLocalPosition(Vector3 v)
    {
        this.transform.localPosition = v;
    }

    public void SetLocalRotation(Vector3 v)
    {
        this.transform.localRotation = Quaternion.Euler(v.x, v.y, v.z);
    }

    public void SetLocalScale(Vector3 v)
    {
        this.transform.localScale = v;
    }

    public void SetFace(FaceConfig faceType)
    {
        // Keeps the current face when there is no face renderer or the texture for faceType cannot
        // be loaded.
        if (_faceRenderer != null)
        {
            Texture texture = GetFaceTexture(faceType);
            if (texture != null)
            {
                _faceRenderer.material.mainTexture = texture;
            }
        }
    }

    //替换所有太图层的颜色
    public void SetRendererColor(Color color)
    {
        if (_faceRenderer != null)
        {
            _faceRenderer.material.color = color;
        }

        if (_bodyRenderer != null)
        {
            _bodyRenderer.material.color = color;
        }

        if (_weaponRenderer != null)
        {
            _weaponRenderer.material.color = color;
        }
    }

    /// <summary>
    /// Loads Characters/&lt;ResourceID&gt;/&lt;face name&gt;, so ResourceID 1001 with Angry gives
    /// Characters/1001/Angry. Aliases such as Happy share Win's value, so they take the Win case
    /// and its cache entry. A failed load is not cached, so the next call tries again and returns
    /// null.
    /// </summary>
    Texture GetFaceTexture(FaceConfig faceType)
    {
        if (faceTextureDict == null)
        {
            faceTextureDict = new Dictionary<FaceConfig, Texture>();
        }

        if (faceTextureDict.ContainsKey(faceType))
        {
            return faceTextureDict[faceType];
        }
        else
        {
            Texture targetTexture = null;

            switch (faceType)
            {
                case FaceConfig.Normal:
                    targetTexture = GameScriptProxy.Instance.LoadResource("Characters/" + ResourceID + "/Normal") as Texture;
                    break;
                case FaceConfig.Angry:
                    targetTexture = GameScriptProxy.Instance.LoadResource("Characters/" + ResourceID + "/Angry") as Texture;
                    break;
                case FaceConfig.Ouch:
                    targetTexture = GameScriptProxy.Instance.LoadResource("Characters/" + ResourceID + "/Ouch") as Texture;
                    break;
                case FaceConfig.Win:
                    targetTexture = GameScriptProxy.Instance.LoadResource("Characters/" + ResourceID + "/Win") as Texture;
                    break;
                case FaceConfig.Lose:
                    targetTexture = GameScriptProxy.Instance.LoadResource("Characters/" + ResourceID + "/Lose") as Texture;
                    break;
                case FaceConfig.Cute:
                    targetTexture = GameScriptProxy.Instance.LoadResource("Characters/" + ResourceID + "/Cute") as Texture;
                    break;
                case FaceConfig.Stunned:
                    targetTexture = GameScriptProxy.Instance.LoadResource("Characters/" + ResourceID + "/Stunned") as Texture;
                    break;
            }

            if (targetTexture != null)
            {
                faceTextureDict.Add(faceType, targetTexture);
                return targetTexture;
            }
        }
        return null;
    }

    public void StartCast()
    {
        // Fires the same trigger as PlayAnimation with index 1.
        _animator.SetTrigger(_hashID.castTrigger);
    }

    public void RandomAnimationForever()
    {
        // Started by name, so StopCoroutine with the same string can end it; otherwise it keeps
        // firing every 4 seconds until the object is deactivated or destroyed.
        StartCoroutine("RandomAnimationRoutine");
    }

    private System.Collections.IEnumerator RandomAnimationRoutine()
    {
        while (true)
        {
            yield return new WaitForSeconds(4);

            // With count 1, Random.Range(0, 1) always returns 0, so each pass fires attackTrigger.
            RandomAnimation(1);
        }
    }

    public void RandomAnimation(int count = 1)
    {
        // The int overload of Random.Range excludes the upper bound: count 3 picks 0, 1 or 2,
        // meaning attack, cast or attack2.
        int res = Random.Range(0, count);
        PlayAnimation(res);
    }

    void PlayAnimation(int res)
    {
        // Indexes at or past the six triggers are ignored without error.
        if (res < _triggers.Length)
        {
            _animator.SetTrigger(_triggers[res]);
        }
    }

    public void PlayAnimation(eHeroAnimationType anmType)
    {
        // The enum value is used directly as an index into _triggers, so its order must match the
        // array built in Awake.
        PlayAnimation((int)anmType);
    }

    public void StopAnimation()
    {
        // Rebind resets the animator to its default state, which cuts off any clip that is
        // playing.
        _animator.Rebind();
    }

    public void GaryShader()
    {
        // Only the face, body and weapon renderers change here; hair keeps its shader.
        Shader grayShader = Shader.Find("Custom/GrayShader");

        if (_faceRenderer != null)
        {
            _faceRenderer.material.shader = grayShader;
        }
        if (_bodyRenderer != null)
        {
            _bodyRenderer.material.shader = grayShader;
        }
        if (_weaponRenderer != null)
        {
            _weaponRenderer.material.shader = grayShader;
        }
    }

    //用于解决战斗结束时，动画和材质球上的颜色会同步成冰冻的颜色，现象不是很理解
    IEnumerator delayFreeze()
    {
        // Waiting for the end of the frame lets this frame's pose render before the Animator stops
        // updating.
        yield return new WaitForEndOfFrame();
        _animator.enabled = false;
    }

    public void FreezeAnimator()
    {
        StartCoroutine(delayFreeze());
    }

    public void SetLayer(string layerName)
    {
        int targetLayer = LayerMask.NameToLayer(layerName);
        // Passing true also covers inactive children and this object itself; the shadow is set
        // separately for the case where it is not under this object.
        foreach (Transform t in GetComponentsInChildren<Transform>(true))
        {
            t.gameObject.layer = targetLayer;
        }
        if (shadow != null)
        {
            shadow.layer = targetLayer;
        }
    }

    /// <summary>
    /// Builds the prefab at Characters/&lt;resource&gt;/&lt;resource&gt; from the config's
    /// resource, so resource 1001 gives Characters/1001/1001. The shadow becomes a child of the
    /// hero, laid flat by the 90 degree X rotation and shown at half size.
    /// </summary>
    public static HeroModel CreateByTypeID(int typeID)
    {
        CortegeConfig heroInfo = CortegeProperty.GetCortegeConfig(typeID);

        int resourceId = heroInfo.resource;
        StringBuilder builder = new StringBuilder();

        GameObject hero = GameObjectExtensions.Create(builder.AppendFormat("Characters/{0}/{1}", resourceId, resourceId).ToString());
		
        HeroModel model = hero.AddComponent<HeroModel>();

        model.shadow = GameObjectExtensions.Create("Characters/Shadow");

        hero.AddChild(model.shadow);
        model.shadow.SetLocalPosition(0, 0, 0);
        model.shadow.SetLocalRotation(90, 0, 0);
        model.shadow.SetLocalScale(0.5f, 0.5f, 0.5f);

        model.ResourceID = resourceId;

        return model;
    }

    /// <summary>
    /// Same construction as CreateByTypeID, but takes the resource ID directly with no config
    /// lookup.
    /// </summary>
    public static HeroModel CreateByResourceID(int resourceID)
    {
        StringBuilder builder = new StringBuilder();
        GameObject hero = GameObjectExtensions.Create(builder.AppendFormat("Characters/{0}/{1}", resourceID, resourceID).ToString());

        HeroModel model = hero.AddComponent<HeroModel>();

        model.shadow = GameObjectExtensions.Create("Characters/Shadow");

        hero.AddChild(model.shadow);
        model.shadow.SetLocalPosition(0, 0, 0);
        model.shadow.SetLocalRotation(90, 0, 0);
        model.shadow.SetLocalScale(0.5f, 0.5f, 0.5f);

        model.ResourceID = resourceID;

        return model;
    }

    /// <summary>
    /// Returns a new parent named after the resource ID that holds the model, turned 90 degrees on
    /// Y, and the shadow as siblings. This shadow is not stored in the model's shadow field and is
    /// put on the Characters layer.
    /// </summary>
    public static GameObject CreateCharByTypeID(int typeID)
    {
        CortegeConfig heroInfo = CortegeProperty.GetCortegeConfig(typeID);

        int resourceId = heroInfo.resource;

        //create model
        GameObject gobj = GameObjectExtensions.Create(string.Format("Characters/{0}/{1}", resourceId, resourceId));
        HeroModel heroModel = gobj.AddComponent<HeroModel>();
        heroModel.ResourceID = resourceId;
        gobj.SetLocalPosition(new Vector3(0, 0, 0));
        gobj.SetLocalRotation(new Vector3(0, 90, 0));
        gobj.SetLocalScale(new Vector3(1, 1, 1));

        //create pnode
        GameObject parentNode = GameObjectExtensions.New(resourceId.ToString());
        // The model is added before the shadow so that it is child 0, which the overload below
        // relies on.
        parentNode.AddChild(gobj);

        //add shadow
        GameObject shadowGobj = GameObjectExtensions.Create("Characters/Shadow");
        parentNode.AddChild(shadowGobj);
        shadowGobj.SetLocalPosition(0, 0, 0);
        shadowGobj.SetLocalRotation(90, 0, 0);
        shadowGobj.SetLocalScale(0.5f, 0.5f, 0.5f);
        shadowGobj.SetLayerRecursively("Characters");

        return parentNode;
    }

    public static GameObject CreateCharByTypeID(int typeID, out HeroModel heroModel)
    {
        GameObject parentNode = CreateCharByTypeID(typeID);

        // Relies on the model being the first child of the node built above.
        GameObject gobj = parentNode.GetChild(0);
        heroModel = gobj.GetComponent<HeroModel>();

        CortegeConfig heroInfo = CortegeProperty.GetCortegeConfig(typeID);

        int resourceId = heroInfo.resource;
        heroModel.ResourceID = resourceId;

        return parentNode;
    }

    public void TouchedModel()
    {
        // Does nothing until canTap is true and a handler is subscribed.
        if (canTap && touchedHandle != null)
        {
            touchedHandle(tag);
        }
    }

    public void SetAnimatorTrigger(int trigger)
    {
        _animator.SetTrigger(trigger);
    }

    void Update()
    {
        if (canTap && !isColliderAdded)
        {
            // Added lazily so that only tappable models get a collider: a unit cube whose centre
            // sits 0.67 up from the origin.
            var box = gameObject.AddComponent<BoxCollider>();

            box.center = new Vector3(0f, 0.67f, 0f);
            box.size = new Vector3(1f, 1f, 1f);

            isColliderAdded = true;
        }
    }
}
