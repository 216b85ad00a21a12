using System;

/// <summary>
/// Single OnUpdate event that subscribers attach to.
/// </summary>
public interface IMonoBehaviour
{
	event Action OnUpdate;
}
