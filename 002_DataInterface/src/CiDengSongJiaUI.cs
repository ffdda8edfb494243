/*
 * Shows a free-hero pick screen. Create builds a host GameObject, pushes it on the view stack, and
 * attaches this component with the countdown and a callback. Start reads a hero table from the
 * service data and spawns a model with a collider and glow effects for each hero. It then either
 * runs a one-second countdown or shows a greyed confirm button. Taps or clicks raycast through the
 * scene camera to select a model by name. Confirming sends the chosen hero key and waits for the
 * server reply, which closes the view. OnDestroy removes handlers and runs the callback.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System;

public class CiDengSongJiaUI : MonoBehaviour
{
    private dfButton _ensure;
    private dfLabel _cidengCountDownLabel;
    private dfLabel _tipLabel;
    private dfControl _clickPanel;
    private HeroModel[] _currentHeros;
    /// <summary>
    /// Name of the last picked model with "(Clone)" removed. It is compared with each value's
    /// string form in freeCorteges to find the picked hero's key.
    /// </summary>
    private string selectRes;
    /// <summary>
    /// Set on the first handled confirm click, so later clicks send nothing.
    /// </summary>
    private bool IsClick = false;
    private Camera mainCamera;

    /// <summary>
    /// Keys are hero type IDs as strings; Start replaces each value with that hero's resource ID.
    /// </summary>
    private Dictionary<string, object> freeCorteges;

    /// <summary>
    /// 每日免费英雄招募计时时间
    /// </summary>
    public long countDown { set; get; }

    public GameObject CiDengView { set; get; }

    //采用统一方法创建UI
    public static void Create(long countDown, FuliHandler fuliCallBack)
    {
        // Start runs on a later frame, so the countdown, view and callback set here are ready by
        // the time Start reads them.
        GameObject jingjichang = new GameObject("CiDengSongjia");
        ViewController.pushStack(jingjichang, null);
        CiDengSongJiaUI ui = jingjichang.AddComponent<CiDengSongJiaUI>();
        ui.CiDengView = jingjichang;
        ui.countDown = countDown;
        ui.callback = fuliCallBack;
    }

    void Start()
    {
        // The entry under key 12 is read as a string-keyed table. When it is absent or of another
        // type, "as" yields null and the view closes with a hint.
        freeCorteges = ((Dictionary<int, object>)GameScriptProxy.Instance.gameDataProxy.ServiceData())[12] as Dictionary<string, object>;
        List<int> resourceIDs = new List<int>();
        List<int> typeIDs = new List<int>();
        if (freeCorteges == null)
        {
            CommonUtil.DisplayHint("huodong_UnOpen");
            ViewController.DestroyView();
            return;
        }
        // Only reached when freeCorteges was found.
        List<string> cIds = new List<string>(freeCorteges.Keys);
        for (int i = 0; i < cIds.Count; i++)
        {
            resourceIDs.Add(CortegeProperty.GetCortegeConfig(cIds[i].ToInt()).resource);
            typeIDs.Add(cIds[i].ToInt());

            freeCorteges[cIds[i]] = CortegeProperty.GetCortegeConfig(cIds[i].ToInt()).resource;
        }
        _currentHeros = new HeroModel[resourceIDs.Count];

        // One prefab holds the 3D scene and the camera used for raycasts; the other holds the 2D
        // labels and buttons.
        GameObject cidengSceneUI = GameObjectExtensions.Create("UIPanel/CiDengSongJia/CiDeng");
        GameObject cidengViewUI = GameObjectExtensions.Create("UIPanel/CiDengSongJia/CiDengSongJia");
        mainCamera = cidengSceneUI.transform.Find("Camera").GetComponent<Camera>();

        for (int i = 0; i < resourceIDs.Count; i++)
        {
            cidengSceneUI.transform.parent = CiDengView.transform;
            //伙伴资源
            HeroModel heroModel = HeroModel.CreateByResourceID(resourceIDs[i]);
            heroModel.transform.parent = cidengSceneUI.transform;
            heroModel.transform.localRotation = UnityEngine.Quaternion.Euler(0, 180, 0);
            // Models are spaced one unit apart along x starting at -1; for example, indexes 0, 1
            // and 2 sit at x = -1, 0 and 1.
            heroModel.transform.localPosition = new Vector3(-1 + 1 * i, -0.57f, -4f);
            heroModel.transform.localScale = new Vector3(0.65f, 0.65f, 0.65f);
            heroModel.StartCast();
            _currentHeros[i] = heroModel;
            // The collider is what the raycast in Update hits: a box centred 0.8 up and 1.7 high.
            BoxCollider collider = heroModel.AddComponent<BoxCollider>();
            collider.center = new Vector3(0f, 0.8f, 0f);
            collider.size = new Vector3(1f, 1.7f, 1f);

            //光特效
            GameObject guangPrefab1 = GameObjectExtensions.Create("Effect/choujiang/Scene_Cj_1_3");//底光
            guangPrefab1.transform.parent = heroModel.transform;
            guangPrefab1.transform.localPosition = Vector3.zero;

            GameObject guangPrefab2 = GameObjectExtensions.Create("Effect/choujiang/Scene_Cj_1");//底特效
            guangPrefab2.transform.parent = heroModel.transform;
            guangPrefab2.transform.localPosition = Vector3.zero;

            cidengViewUI.transform.parent = CiDengView.transform;
            // Label paths use the loop index, so the view prefab needs an Info child for every
            // hero, from Info0 upward.
            dfLabel namelabel = cidengViewUI.transform.Find("RootPanel/UI/HeroInfo/Info" + i + "/Name").GetComponent<dfLabel>();
            namelabel.Text = CommonUtil.GetObjectName((int)eItemTypeEntity.eIT_HERO, typeIDs[i]);
            IsClick = false;
        }

        _ensure = cidengViewUI.transform.Find("RootPanel/UI/Confirm").GetComponent<dfButton>();
        _tipLabel = cidengViewUI.transform.Find("RootPanel/UI/ClickContinue/Label").GetComponent<dfLabel>();
        _clickPanel = cidengViewUI.transform.Find("RootPanel/UI/ClickContinue").GetComponent<dfControl>();
        _cidengCountDownLabel = cidengViewUI.transform.Find("RootPanel/UI/CountDown").GetComponent<dfLabel>();

        dfControl _closebtn = cidengViewUI.transform.Find("RootPanel/UI/close").GetComponent<dfControl>();
        _closebtn.Click += CloseView;

        // With time left, confirm is hidden, the continue panel closes the view, and
        // UpdateCountDown starts at once and repeats each second. Otherwise confirm is shown but
        // greyed until a hero is picked.
        if (countDown > 0)
        {
            _clickPanel.Click += CloseView;
            InvokeRepeating("UpdateCountDown", 0, 1);
            _ensure.IsVisible = false;
        }
        else
        {
            _tipLabel.IsVisible = false;
            _ensure.IsVisible = true;
            _ensure.SetEnable(false);
            _ensure.IsGray = true;
            _cidengCountDownLabel.IsVisible = false;
            _ensure.Click += SendCiDengSongJia;
        }
        // An empty name matches no model, so this hides every selection marker at the start.
        updateHeroSelect("");
        MsgHandler.RegistRequestFun(eMsgRequestType.WC_Wand_ReturnLooks, RecvGetFreeCortege);
    }

    void Update()
    {
        #region 伙伴选择
        // Touch is checked first, and the mouse branch runs only when there is no touch. Input is
        // ignored while a MaskPanel clone sits under the view, and only hits on layer 12 select a
        // model.
        if (Input.touches.Length > 0)
        {
            if (Input.touches[0].phase == TouchPhase.Ended)
            {
                if (base.gameObject.transform.Find("CiDengSongJia(Clone)/MaskPanel(Clone)") != null)
                {
                    return;
                }
                RaycastHit hit = new RaycastHit();
                Ray ray = mainCamera.ScreenPointToRay(Input.touches[0].position);
                if (Physics.Raycast(ray, out hit))
                {
                    if (hit.transform.gameObject.layer == 12)
                    {
                        updateHeroSelect(hit.transform.name);
                    }
                }
            }
        }
        else if (Input.GetMouseButtonDown(0))
        {
            if (base.gameObject.transform.Find("CiDengSongJia(Clone)/MaskPanel(Clone)") != null)
            {
                return;
            }
            RaycastHit hit = new RaycastHit();
            Ray ray = mainCamera.ScreenPointToRay(Input.mousePosition);
            if (Physics.Raycast(ray, out hit))
            {
                if (hit.transform.gameObject.layer == 12)
                {
                    updateHeroSelect(hit.transform.name);
                }
            }
        }
        #endregion
    }

    void updateHeroSelect(string objName)
    {
        // Every other model's marker is hidden. Picking a model whose marker is already on opens
        // the info for the matching hero key; otherwise the marker is turned on. In both cases the
        // pick is stored and confirm is enabled.
        for (int i = 0; i < _currentHeros.Length; i++)
        {
            GameObject go = _currentHeros[i].gameObject.transform.Find("Scene_Cj_1_3(Clone)").gameObject;
            if (_currentHeros[i].name.Equals(objName))
            {
                if (go.active)
                {
                    foreach (KeyValuePair<string, object> kvp in freeCorteges)
                    {
                        if (kvp.Value.ToString().Equals(selectRes))
                        {
                            CommonUtil.ShowInfo((int)eItemTypeEntity.eIT_HERO, kvp.Key.ToInt());
                        }
                    }
                }
                else
                {
                    go.SetActive(true);
                }
                selectRes = objName.Replace("(Clone)", string.Empty);
                _ensure.SetEnable(true);
                _ensure.IsGray = false;
                continue;
            }
            go.SetActive(false);
        }
    }

    //倒计时
    void UpdateCountDown()
    {
        // At zero, the countdown UI is hidden, the repeat stops and confirm becomes clickable.
        // Otherwise the value drops by one and is shown as hours:minutes:seconds; for example,
        // 3725 becomes 3724, which is 1 hour, 2 minutes and 4 seconds, shown as 01:02:04.
        if (countDown <= 0)
        {
            _tipLabel.IsVisible = false;
            _cidengCountDownLabel.IsVisible = false;
            CancelInvoke("UpdateCountDown");
            _ensure.IsVisible = true;
            _ensure.Click += SendCiDengSongJia;
        }
        else
        {
            countDown--;
            long totalHour = (countDown / 3600);
            long leftSeconds = countDown - (totalHour * 3600);
            long leftMinutes = leftSeconds / 60;
            leftSeconds = leftSeconds - (leftMinutes * 60);
            long leftS = leftSeconds;
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("{0:D2}:{1:D2}:{2:D2}", totalHour, leftMinutes, leftS);
            _cidengCountDownLabel.Text = sb.ToString();
        }
    }

    private void CloseView(dfControl control, dfMouseEventArgs mouseEvent)
    {
        ViewController.DestroyView();
    }

    private void SendCiDengSongJia(dfControl control, dfMouseEventArgs mouseEvent)
    {
        // The handler detaches itself and disables confirm before any check, and IsClick stops any
        // repeat send.
        _ensure.Click -= SendCiDengSongJia;
        _ensure.SetEnable(false);
        if (this.IsClick) { return; }
        this.IsClick = true;
        if (countDown <= 0)
        {
            if (selectRes == null)
            {
                CommonUtil.DisplayHint(StrDict.GetStr("first_charge_select"));
                return;
            }
            // Each entry whose resource value matches the pick sends its hero key as the flag.
            foreach (KeyValuePair<string, object> kvp in freeCorteges)
            {
                if (kvp.Value.ToString().Equals(selectRes))
                {
                    Dictionary<string, object> paramMap = new Dictionary<string, object>();
                    paramMap.Add("flag", kvp.Key);
                    Network.SendCommonMsg(eMsgEventID.TEAM_WC_EXEC, paramMap);
                }
            }
            WaitUIHandle.Start(20, "wait_server_tip_default");
        }
        else
        {
            ViewController.DestroyView();
        }
    }

    IEnumerator DelayClose()
    {
        yield return new WaitForSeconds(0.1f);
        ViewController.DestroyView();
    }

    void RecvGetFreeCortege(Dictionary<string, object> msg)
    {
        // The reply handler unregisters itself before closing the view; OnDestroy unregisters
        // again.
        MsgHandler.UnRegistRequestFun(eMsgRequestType.WC_Wand_ReturnLooks, RecvGetFreeCortege);
        ViewController.DestroyView();
        CommonUtil.DisplayHint("prize_success");
    }
    /// <summary>
    /// Set by Create and run from OnDestroy once the view is torn down.
    /// </summary>
    FuliHandler callback;

    void OnDestroy()
    {
        MsgHandler.UnRegistRequestFun(eMsgRequestType.WC_Wand_ReturnLooks, RecvGetFreeCortege);
        if (_ensure != null)
            _ensure.Click -= SendCiDengSongJia;
        callback();
    }
}
