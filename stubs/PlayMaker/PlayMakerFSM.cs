// Stand-in for the PlayMaker visual state machines (PlayMakerFSM, PlayMakerGlobals, HutongGames.PlayMaker.Fsm): the graphs live in scenes, so events go to a hook the host sets.
using System;
using UnityEngine;

/// <summary>
/// A state machine component. Its graph is scene data that is not here: SendEvent hands the event
/// to EventSent, which a host (the player or a test) may set to play the graph's part.
/// </summary>
public class PlayMakerFSM : MonoBehaviour
{
	public static Action<PlayMakerFSM, string> EventSent;

	public void SendEvent(string eventName)
	{
		Action<PlayMakerFSM, string> hook = EventSent;
		if (hook != null)
		{
			hook(this, eventName);
		}
	}
}

public class PlayMakerGlobals
{
	/// <summary>
	/// Loads the global variables and events of the graphs; there are none here.
	/// </summary>
	public static void Initialize()
	{
	}
}

namespace HutongGames.PlayMaker
{
	/// <summary>
	/// The state machine inside a PlayMakerFSM (named only by UpdateHelper.SetDirty).
	/// </summary>
	public class Fsm
	{
	}
}

namespace PlayMaker
{
	// Imported by the game (SwapElementHelper); nothing in it is used.
	internal static class PlayMakerNamespace { }
}
