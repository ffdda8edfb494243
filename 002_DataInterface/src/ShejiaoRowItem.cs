using UnityEngine;

public class ShejiaoRowItem : MonoBehaviour
{
    public ShejiaoUIHandle script;

    void OnDestroy()
    {
        dfControl clickControl = gameObject.GetComponent<dfControl>();
        // Unsubscribes from the clicked control so a destroyed row leaves no handler pointing at
        // it.
        clickControl.Click -= script.ItemClick; //assume the click event only bind using 'ItemClick'
    }
}
