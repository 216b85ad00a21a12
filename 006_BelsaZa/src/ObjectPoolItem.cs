using UnityEngine;

/// <summary>
/// Marks a prefab that an ObjectPool copies.
/// </summary>
public class ObjectPoolItem : MonoBehaviour
{
}
