/*
 * Fires Animator triggers from a timed list. Each TriggerNode waits its delayTime and then sets
 * the trigger hash that matches its type, in list order. The list runs once, or repeats forever
 * when loop is set.
 */
using UnityEngine;
using System.Collections.Generic;

public class TriggerController : MonoBehaviour {

    public List<TriggerNode> triggerList;
    public bool loop;

    Animator _animator;

    void Start () {
        _animator = GetComponent<Animator>();
        // The coroutine starts only when there is an Animator and a non-empty list, and this check
        // runs just once, at Start.
        if (_animator != null && triggerList != null && triggerList.Count > 0) {
            StartCoroutine("TriggerCoroutine");
        }
	}

    System.Collections.IEnumerator TriggerCoroutine() {
        if (loop) {
            while (true) {
                for (int i = 0; i < triggerList.Count; ++i) {
                    // Each delay counts from the previous trigger, so delays of 1 and 2 fire at 1
                    // s and 3 s after Start.
                    yield return new WaitForSeconds(triggerList[i].delayTime);
                    TriggerAnimation(triggerList[i].trigger);
                }
            }
        } else {
            for (int i = 0; i < triggerList.Count; ++i) {
                yield return new WaitForSeconds(triggerList[i].delayTime);
                TriggerAnimation(triggerList[i].trigger);
            }
        }
    }

    void TriggerAnimation(TriggerType trigger) {
        if (_animator != null) {
            // Trigger types that have no case here are ignored.
            switch(trigger) {
                case TriggerType.Jump:
                    _animator.SetTrigger(HashIDs.Instance.jumpTrigger);
                    break;
                case TriggerType.Eat:
                    _animator.SetTrigger(HashIDs.Instance.eatTrigger);
                    break;
                case TriggerType.JumpEnd:
                    _animator.SetTrigger(HashIDs.Instance.jumpEndTrigger);
                    break;
            }
        }
    }

}
