/*
 * Demo model contract that reads three currency balances as floats, grants resources by integer
 * amount, and exposes an event carrying a type and value.
 */
using System;
using BelsaZa;

namespace BelsaZa
{
/// <summary>
/// MVP IResources demo.
/// </summary>
public interface MVPC_IResourcesDemoModel : IDisposable, IGUIModel
{
    event Action<ResourceType, float> OnResourceBeenGranted;

    string Dummy { get; set; }

    float GetCurrentSocialCoin();
    float GetCurrentSoftCash();
    float GetCurrentHardCash();

    void GrantPlayerResources(ResourceType resource, int amount);
}
}
