/*
 * Single call that reports inventory use, with end and tick callbacks and an optional start
 * RectTransform.
 */
using System;
using UnityEngine;

public interface IResourceTranslationController
{
	void InventoryItemBeenUsed(ResourceType resourceType, int energyGain, Action onAnimEnd, Action onResourceTick, RectTransform startTransform = null);
}
