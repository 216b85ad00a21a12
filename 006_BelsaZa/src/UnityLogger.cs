/*
 * Logger that formats each log entry as Unity rich text and writes it to the Unity console. It
 * stores the thread it was built on as the main thread. Entries from that thread go straight to
 * Debug.Log or Debug.LogError and are stamped with Time.frameCount. Entries from other threads go
 * through DeferredLog and use the CurrentFrame property instead, since Unity's Time API belongs to
 * the main thread.
 */
using Taldavex.Logger;
using System;
using System.Threading;
using System.Linq;
using System.Text;
using UnityEngine;

public class UnityLogger : Taldavex.Logger.Logger {

	Thread mMainThread;
	public int CurrentFrame {
		get;
		set;
	}

	public UnityLogger()  {
		// The logger must be built on the main thread, because this reference decides which output
		// path every message takes.
		mMainThread = Thread.CurrentThread;
	}

	public override void WriteLog(LogData logData) {
		bool isError = false;
		string colorPrefix = "{0}";
		// Error, Disaster, Critical and Alert are logged as errors in red. Any level not listed
		// keeps the plain "{0}" format.
		switch(logData.mLevel) {
			case LogLevel.Error:
			case LogLevel.Disaster:
			case LogLevel.Critical:
			case LogLevel.Alert:
				isError = true;
				colorPrefix = "<color=#ff0000ff>{0}</color>";
				break;
			case LogLevel.Warning:
				colorPrefix = "<color=#ffa500ff>{0}</color>";
				break;
			case LogLevel.Notice:
				colorPrefix = "<b>{0}</b>";
				break;
			case LogLevel.Debug:
				colorPrefix = "<color=#0000ffff>{0}</color>";
				break; 
			case LogLevel.Info:
				colorPrefix = "<color=#00ff00ff>{0}</color>";
				break;
			case LogLevel.Benchmark:
				colorPrefix = "<color=#ff00ffff>{0}</color>";
				break;
		}

		StringBuilder messageBuilder = new StringBuilder(); 

		bool mainThread = Thread.CurrentThread.Equals(mMainThread);
		int currentFrame = mainThread ? Time.frameCount : CurrentFrame;
		// The layout is frame and time, then the coloured level, then the text, then the source
		// method. File, line and column are added in a realsource tag only when a file is known.
		messageBuilder.AppendFormat("{0} {1}\t", currentFrame, logData.mTime);
		messageBuilder.AppendFormat(colorPrefix, logData.mLevel);
		messageBuilder.AppendFormat("\t{0}\n* from <color=#00ffffff>", logData.mText);

		DebugInfo debug = logData.mDebug;

		if(debug.mFile != null) {
			messageBuilder.AppendFormat("<realsource>{0},{1},{2}+</realsource>", debug.mFile, debug.mLine, debug.mColumn);
		}
		messageBuilder.AppendFormat("{0}</color>\n\n", logData.mDebug.mMethod);

		if(mainThread) {
			if(isError) {
				UnityEngine.Debug.LogError(messageBuilder.ToString());
			} else {
				UnityEngine.Debug.Log(messageBuilder.ToString());
			}
		} else {
			if(isError) {
				DeferredLog.LogError(messageBuilder.ToString());
			} else {
				DeferredLog.Log(messageBuilder.ToString());
			}
		}
	}
}
