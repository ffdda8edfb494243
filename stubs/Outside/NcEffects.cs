// Stands in for the FXMaker effect scripts (Nc*): they keep the values set on them and animate nothing.
using System.Collections.Generic;
using UnityEngine;

public class NcEffectBehaviour : MonoBehaviour
{
	// Tells every effect script on target and its children of the new speed.
	public static void AdjustSpeedRuntime(GameObject target, float fSpeedRate)
	{
		if (target == null)
			return;
		foreach (NcEffectBehaviour effect in target.GetComponentsInChildren<NcEffectBehaviour>(true))
			effect.OnUpdateEffectSpeed(fSpeedRate, true);
	}

	public virtual void OnUpdateEffectSpeed(float fSpeedRate, bool bRuntime)
	{
	}
}

public class NcEffectAniBehaviour : NcEffectBehaviour
{
	public void ResetAnimation()
	{
	}

	public void PauseAnimation()
	{
	}

	public void ResumeAnimation()
	{
	}
}

public class NcInfoCurve
{
	public bool m_bEnabled = true;
	public float m_fValueScale = 1f;
}

public class NcCurveAnimation : NcEffectAniBehaviour
{
	public float m_fDurationTime;
	// One curve, as an animation made in FXMaker's editor holds it.
	public List<NcInfoCurve> m_CurveInfoList = new List<NcInfoCurve> { new NcInfoCurve() };

	public void SetCurveStatus(bool bEnabled)
	{
		foreach (NcInfoCurve curve in m_CurveInfoList)
			curve.m_bEnabled = bEnabled;
	}
}

public class NcSpriteAnimation : NcEffectAniBehaviour
{
	public int m_nStartFrame;
}

public class NcDuplicator : NcEffectBehaviour
{
	public void ResetDuplicator()
	{
	}
}

public class NcBillboard : NcEffectBehaviour
{
}
