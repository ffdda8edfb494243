/*
 * Declares an empty component with no fields or callbacks, so attaching it changes no behaviour.
 */
using UnityEngine;

public class CreateBoxCollider : MonoBehaviour {
}
