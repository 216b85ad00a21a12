using System;

/// <summary>
/// A rewarded video to show: where it is asked for, and what to call when it ends (true when it
/// was watched to the end).
/// </summary>
public class AdDescription
{
    public AdDescription(ContextualAds context, Action<bool> callback)
    {
        Context = context;
        Callback = callback;
    }

    public ContextualAds Context { get; private set; }

    public Action<bool> Callback { get; private set; }
}
