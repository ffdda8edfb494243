using Com.Game.Module;
using UnityEngine;
