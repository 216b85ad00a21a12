using UnityEngine;

namespace CoreEngine
{
	/// <summary>
	/// Inspector hint: shows an array field as a list whose entries can be dragged into order.
	/// </summary>
	public class ReorderableAttribute : PropertyAttribute
	{
	}
}
