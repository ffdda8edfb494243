/*
 * Declares Loading, a MonoBehaviour component with no members.
 */
using UnityEngine;

public class Loading : MonoBehaviour
{
}
