/*
 * Pools deactivated GameObjects and dfControl instances by a type key so they can be reused
 * instead of rebuilt. A lazily created singleton owns two dictionaries, one for each kind, and
 * each maps a key to a list of parked items. Recycling parents an item under the bin and
 * deactivates it. Recovering takes the oldest parked item of that key, reactivates it and returns
 * it, or returns null when none is parked.
 */
using UnityEngine;
using System.Collections.Generic;

public class RecycleBin : MonoBehaviour {
    static RecycleBin _recycleBin;

    Dictionary<RecycleObjType, List<GameObject>> _recycleGameObjects = new Dictionary<RecycleObjType, List<GameObject>>();

    Dictionary<RecycleControlType, List<dfControl>> _recycleControls = new Dictionary<RecycleControlType, List<dfControl>>();

    /// <summary>
    /// On first access this creates a GameObject named RecycleBin that carries this component.
    /// Later calls return the same instance until OnApplicationQuit clears it.
    /// </summary>
    public static RecycleBin Instance {
        get {
            if (_recycleBin == null) {
               GameObject go = new GameObject ("RecycleBin");
               _recycleBin = go.AddComponent<RecycleBin>();
            }
            return _recycleBin;
        }
    }

    void Start() {
       DontDestroyOnLoad(this.gameObject);
    }

    public void RecycleControl(RecycleControlType type, dfControl control) {
        // A list for the key is created on first use, so a key that has not been seen before never
        // throws.
        if (_recycleControls.ContainsKey(type)) {
            List<dfControl> lists = _recycleControls[type];
            lists.Add(control);
            control.transform.parent = this.transform;
            control.gameObject.SetActive(false);
        } else {
            List<dfControl> lists = new List<dfControl>();
            lists.Add(control);
            control.transform.parent = this.transform;
            control.gameObject.SetActive(false);
            _recycleControls.Add(type, lists);
        }
    }

    /// <summary>
    /// The returned control stays parented under the bin because only its active state is restored,
    /// so callers reparent it themselves.
    /// </summary>
    public dfControl RecoverControl(RecycleControlType type) {
        if (_recycleControls.ContainsKey(type)) {
            List<dfControl> lists = _recycleControls[type];
            if (lists.Count > 0) {
                dfControl go = lists[0];
                go.gameObject.SetActive(true);
                lists.Remove(go);
                return go;
            }
        }
        return null;
    }

    public void RecycleObject(RecycleObjType type, GameObject go) {
        if (_recycleGameObjects.ContainsKey(type)) {
            List<GameObject> gos = _recycleGameObjects[type];
            gos.Add(go);
            go.transform.parent = this.transform;
            go.SetActive(false);
        } else {
            List<GameObject> gos = new List<GameObject>();
            gos.Add(go);
            go.transform.parent = this.transform;
            go.SetActive(false);
            _recycleGameObjects.Add(type, gos);
        }
    }

    public GameObject RecoverObject(RecycleObjType type) {
        if (_recycleGameObjects.ContainsKey(type)) {
            List<GameObject> gos = _recycleGameObjects[type];
            if (gos.Count > 0) {
                GameObject go = gos[0];
                gos.RemoveAt(0);
                go.SetActive(true);
                return go;
            }
        }
        return null;
    }

    public void OnApplicationQuit() {
        _recycleBin = null;
        Destroy(this.gameObject);
    }
}
