/*
 * On entering its state, resets the tutorial time count kept by the analytics helper, then
 * finishes at once, so nothing runs per frame.
 */
using HutongGames.PlayMaker;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("Custom")]
    [Tooltip("Reset Analytic RecordTime, Add this on the start state only")]
	public class ResetAnalyticRecordTime : FsmStateAction
	{
		public ResetAnalyticRecordTime()
		{			
		}
		
		public override void Reset()
		{	
		}

		public override void OnEnter () 
		{
			AnalyticsHelper.getInstance().ResetTutorialTimeCount();	
			Finish ();
		}
		
		public override void OnUpdate ()
		{			
		}
	}
}
