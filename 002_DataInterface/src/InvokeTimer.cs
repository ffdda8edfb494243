/*
 * Declares InvokeTimer, a MonoBehaviour component with no members.
 */
using UnityEngine;

public class InvokeTimer : MonoBehaviour
{
}
