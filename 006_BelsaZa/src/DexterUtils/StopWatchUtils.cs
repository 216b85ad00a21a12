/*
 * Times code sections with one shared Stopwatch. StartWatch replaces Watch with a freshly started
 * one, PrintCurrentTime logs its elapsed milliseconds with a caller label, and StopWatch halts it.
 */
using System;
using UnityEngine;
using System.Diagnostics;
namespace DexterUtils {
	static public class StopWatchUtils
	{
		//---------------------------------------
		// PUBLIC VARIABLES
		//---------------------------------------
		
		static public Stopwatch Watch;


		//---------------------------------------
		// PUBLIC API
		//---------------------------------------
		static public void PrintCurrentTime (string infos)
		{
			// Watch is null until StartWatch runs. After StopWatch this keeps reporting the frozen
			// total.
			UnityEngine.Debug.Log("Current StopWatch Progress : "+Watch.ElapsedMilliseconds+"ms pour "+infos);
		}

		static public void StartWatch ()
		{
			Watch = Stopwatch.StartNew ();
		}

		static public void StopWatch ()
		{
			Watch.Stop();
		}
	}
	
}
