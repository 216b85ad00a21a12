/*
 * Demo view contract that shows three currency amounts, each with an optional effect defaulting to
 * off, and gives a resource type's 2D position.
 */
using BelsaZa;
using UnityEngine;
using UnityEngine.UI;

namespace BelsaZa
{
/// <summary>
/// MVP IResources demo.
/// </summary>
public interface MVPC_IResourcesDemoView : IGUIView
{
    void SetPlayerSocialCoin(float socialCoinAmount, bool playFX = false);

    void SetPlayerSoftCash(float softCashAmount, bool playFX = false);

    void SetPlayerHardCash(float hardCashAmount, bool playFX = false);

    Vector2 GetResourcePosition(ResourceType type);
}
}
