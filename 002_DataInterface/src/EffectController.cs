/*
 * Freezes and resumes every animation source under a visual effect: Unity Animators, particle
 * systems, components of the NcDuplicator and NcEffectAniBehaviour types, and any extra Behaviours
 * placed in NewAddBehavior. Start fills the Animator, NcEffectAniBehaviour and ParticleSystem
 * arrays from the children when they were left null; the duplicator array is never filled here.
 * PauseAllMonoBehavior and ResumeAllMonoBehavior share the isPaused flag, so calling the same one
 * twice does nothing until the other is called. ResetAnimation restarts the effect from the
 * beginning.
 */
using UnityEngine;
using System.Collections.Generic;

public class EffectController : MonoBehaviour {
	public Animator[] allAnimator;
	public NcDuplicator[] allNcDuplicator;
	public NcEffectAniBehaviour[] allNcAnimation;
	public ParticleSystem[] allParticalSystem;

	public bool isPaused = false;
	int animationCount = 0;
	bool autoRecycle = false;
	List<Behaviour> newAddBehavior = new List<Behaviour>();

	public List<Behaviour> NewAddBehavior {
		get {
			return newAddBehavior;
		}
		set {
			newAddBehavior = value;
		}
	}

	public bool AutoRecycle {
		get {
			return autoRecycle;
		}
		set {
			autoRecycle = value;
		}
	}

	void Start () {
        // The searches include inactive children (the true argument), and an array that is already
        // assigned, even an empty one, is kept as it is.
        if (allAnimator == null)
        {
		    allAnimator = gameObject.GetComponentsInChildren<Animator>(true);
        }
        if (allNcAnimation == null)
        {
		    allNcAnimation = gameObject.GetComponentsInChildren<NcEffectAniBehaviour>(true);
        }
        if (allParticalSystem == null)
        {
		    allParticalSystem = gameObject.GetComponentsInChildren<ParticleSystem>(true);
        }
	}

	public void ResetAnimation () {
		// Expects all four arrays to be non-null, because none of these loops checks the array
		// itself. Disabled duplicators and animators are skipped, while every non-null
		// NcEffectAniBehaviour and particle system is restarted.
		for(int i = 0; i < allNcDuplicator.Length ; ++i)
		{
			if( allNcDuplicator[i] != null && allNcDuplicator[i].enabled)
			{
				allNcDuplicator[i].ResetDuplicator();
			}
		}

		int len = allNcAnimation.Length - 1;
		for(int i = len; i >= 0; i--)
		{
			if( allNcAnimation[i] != null)
			{
				allNcAnimation[i].ResetAnimation();
			}
		}

		for(int i = 0; i < allParticalSystem.Length ; ++i)
		{
			if( allParticalSystem[i] != null)
			{
				allParticalSystem[i].Play();
			}
		}
		
		for(int i = 0; i < allAnimator.Length ; ++i)
		{
			if( allAnimator[i] != null && allAnimator[i].enabled )
			{
				allAnimator[i].Rebind();
			}
		}
	}
	
	public void PauseAllMonoBehavior ()
	{
		// The early return makes a second pause do nothing, so one resume always undoes exactly
		// one pause.
		if( isPaused == true)
		{
			return;
		}

		isPaused = true;

		if( allAnimator != null)
		{
			for(int i = 0; i < allAnimator.Length; i++)
			{
				if ( allAnimator[i] != null)
				{
					allAnimator[i].enabled = false;
				}
			}
		}

		if( allNcAnimation != null)
		{
			for(int i = 0; i < allNcAnimation.Length; i++)
			{
				if( allNcAnimation[i] != null)
				{
					// Each NcEffectAniBehaviour is both disabled and told to pause; the resume
					// path reverses these steps in the opposite order, resuming first and enabling
					// second.
					allNcAnimation[i].enabled = false;
					allNcAnimation[i].PauseAnimation();
				}
			}
		}

		if( allNcDuplicator != null)
		{
			for(int i = 0; i < allNcDuplicator.Length; i++)
			{
				if( allNcDuplicator[i] != null)
				{
					allNcDuplicator[i].enabled = false;
				}
			}
		}

		if( allParticalSystem != null)
		{
			for(int i = 0; i < allParticalSystem.Length; i++)
			{
				if( allParticalSystem[i] != null)
				{
					// Particle systems are paused rather than disabled, so Play in the resume path
					// continues them from where they stopped.
					allParticalSystem[i].Pause();
				}
			}
		}

		if( NewAddBehavior != null )
		{
			for(int i = 0; i < NewAddBehavior.Count; i++)
			{
				if(NewAddBehavior[i] != null)
				{
					NewAddBehavior[i].enabled = false;
				}
			}
		}

		// Keeps this controller enabled while the components it drives are switched off.
		this.enabled = true;
	}
	
	public void ResumeAllMonoBehavior ()
	{
		if( isPaused == false)
		{
			return;
		}

		isPaused = false;

		if( allAnimator != null)
		{
			for(int i = 0; i < allAnimator.Length; i++)
			{
				if ( allAnimator[i] != null)
				{
					// Every non-null entry is enabled again whatever its enabled state was before
					// the pause, since that state is not recorded.
					allAnimator[i].enabled = true;
				}
			}
		}

		if( allNcDuplicator != null)
		{
			for(int i = 0; i < allNcDuplicator.Length; i++)
			{
				if( allNcDuplicator[i] != null)
				{
					allNcDuplicator[i].enabled = true;
				}
			}
		}

		if( allNcAnimation != null)
		{
			for(int i = 0; i < allNcAnimation.Length; i++)
			{
				if( allNcAnimation[i] != null)
				{
					allNcAnimation[i].ResumeAnimation();
					allNcAnimation[i].enabled = true;
				}
			}
		}

		if( allParticalSystem != null)
		{
			for(int i = 0; i < allParticalSystem.Length; i++)
			{
				if( allParticalSystem[i] != null)
				{
					allParticalSystem[i].Play();
				}
			}
		}

		if( NewAddBehavior != null )
		{
			for(int i = 0; i < NewAddBehavior.Count; i++)
			{
				if(NewAddBehavior[i] != null)
				{
					NewAddBehavior[i].enabled = true;
				}
			}
		}
	}
}
