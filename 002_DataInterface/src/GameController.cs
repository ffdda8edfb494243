using UnityEngine;

/// <summary>
/// Marks the persistent "GameController" object that holds GameData and Tutorial.
/// </summary>
public class GameController : MonoBehaviour
{
}
