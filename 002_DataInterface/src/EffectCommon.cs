/*
 * Declares the callback signature for real-time animation events, given an index and node.
 */
using UnityEngine;

public delegate void RealTimeAnimationEventHandler(int index, GameObject node);
