/*
 * Empty MonoBehaviour component; it declares no fields, methods or behavior.
 */
using UnityEngine;

public class MainLevelHandle : MonoBehaviour {
}
