/*
 * An empty static class: it has no members and cannot be instantiated.
 */
using UnityEngine;

static class SceneCommon
{
}
