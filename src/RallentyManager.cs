/*
 * Eases game time toward a target by changing the master time source's multiplier. The change is
 * linear from the current value, over a span measured in the source's TotalTime.
 * Time.fixedDeltaTime is scaled by the same factor from the base captured in Awake, so the physics
 * step shrinks with the slowdown. BeginRallenty starts an ease and StopRallenty restores a
 * multiplier of 1 and the base step. While the source is paused, Update returns early and the ease
 * stalls.
 */
using UnityEngine;
using DALTETEC.Math;

public class RallentyManager : MonoBehaviour
{
    /// <summary>
    /// Holds the target multiplier and ease span passed to BeginRallenty.
    /// </summary>
    public class RallentyData
    {
        public float rallentyTo;
        public float rallentyIntTime;

        public RallentyData(float _rallentyTo, float _rallentyIntTime)
        {
            rallentyTo = _rallentyTo;
            rallentyIntTime = _rallentyIntTime;
        }
    };
    

    // Use this for initialization
	void Awake () 
    {
        InitializeRallenty();
	}
	
	// Update is called once per frame
	void Update ()
    {
        if (TimeManager.Instance.MasterSource.IsPaused)
        {
            return;
        }

	    // A positive start time means an ease is running; -1 means idle.
	    if( startRallentyTimer > 0 )
        {   
            UpdateRallenty( TimeManager.Instance.MasterSource.TotalTime );   
        }            
	}

    protected void InitializeRallenty()
    {
        startRallentyTimer = -1;

        // The base step is captured once, and every later step is this base times the multiplier.
        rallentyFixedDeltaTime = Time.fixedDeltaTime;
    }

    protected void ResetRallenty()
    {
        startRallentyTimer = -1;

        TimeManager.Instance.MasterSource.TimeMultiplier = 1;
		Time.fixedDeltaTime = rallentyFixedDeltaTime;
    }

    
    protected void StartRallenty( float _rallentyTo, float _rallentyIntT )
    {
        // Spans below epsilon apply the target at once and stop any running timer.
        if( _rallentyIntT < DALTETECMath.Epsilon )
        {
            startRallentyTimer = -1;
            TimeManager.Instance.MasterSource.TimeMultiplier = _rallentyTo;

            Time.fixedDeltaTime = rallentyFixedDeltaTime * _rallentyTo;
            return;
        }

        startRallentyTimer = TimeManager.Instance.MasterSource.TotalTime;

        // The ease starts from whatever multiplier is current, so a new one begun mid-ease
        // continues from there.
        rallentyStart = TimeManager.Instance.MasterSource.TimeMultiplier;
        rallentyTo = _rallentyTo;        
        rallentyIntT = _rallentyIntT;
    }


    private void UpdateRallenty( float time )
    {
        // progress is the elapsed fraction of the span. Going from 1 to 0.2 over 0.5 s, at 0.25 s
        // the multiplier is 0.6 and fixedDeltaTime is 0.6 times the base.
        float progress = (time - startRallentyTimer) / rallentyIntT;

        // Past the end of the span, the exact target is applied and the timer is cleared so Update
        // stops calling this.
        if( progress > 1 )
        {
            progress = 1;
            startRallentyTimer = -1;

            TimeManager.Instance.MasterSource.TimeMultiplier = rallentyTo;
			Time.fixedDeltaTime = rallentyFixedDeltaTime * rallentyTo;
        }
        else
        {
            float newVal = rallentyStart + ((rallentyTo - rallentyStart) * progress);            
            
            TimeManager.Instance.MasterSource.TimeMultiplier = newVal;

			Time.fixedDeltaTime = rallentyFixedDeltaTime * newVal;
        }
    }

    protected float startRallentyTimer;
    protected float rallentyStart;
    protected float rallentyTo;
    protected float rallentyIntT;

    protected float rallentyFixedDeltaTime;


    // PUBLIC METHODS
    public void BeginRallenty(RallentyData rallentyData)
    {
        StartRallenty(rallentyData.rallentyTo, rallentyData.rallentyIntTime);
    }

    public void StopRallenty()
    {
        ResetRallenty();
    }
}
