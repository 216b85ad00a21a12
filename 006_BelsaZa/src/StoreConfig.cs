/*
 * Holds one Unity asset setting, UseRealMarket, which is on by default.
 */
using UnityEngine;

public class StoreConfig : ScriptableObject
{
    public bool UseRealMarket = true;
}
