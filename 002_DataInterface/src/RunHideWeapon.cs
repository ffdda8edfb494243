/*
 * Each frame this hides the weapon while the Animator's base layer is in its Run state and shows
 * it in any other state.
 */
using UnityEngine;

public class RunHideWeapon : MonoBehaviour {

    public GameObject weapon;
    int runState;
    Animator animator;

    void Start () {
        runState = Animator.StringToHash("Base Layer.Run");
        animator = GetComponent<Animator>();
    }
	
	void Update () {
        if (animator.GetCurrentAnimatorStateInfo(0).nameHash == runState) {
            weapon.SetActive(false);
        } else {
            weapon.SetActive(true);
        }
    }
}
