using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Base of the remotely tuned configs held by SwrveDataManager. SelfInit keeps the serialized
/// values; Init fills every [SwrveResource] field from the received resources: a config with
/// [SwrveClass] takes one item per resource of that item_class (through GetInstance), any other
/// config reads the resource whose uid is its class name.
/// </summary>
public abstract class SwrveConfig : ScriptableObject, ISwrveConfig
{
	public static T Get<T>() where T : SwrveConfig
	{
		return SwrveDataManager.GetSwrveConfigs<T>();
	}

	public virtual void SelfInit()
	{
	}

	public virtual void Init()
	{
		SwrveClassAttribute[] classes = (SwrveClassAttribute[])GetType().GetCustomAttributes(typeof(SwrveClassAttribute), true);

		if (classes.Length == 0)
		{
			FillResources(this, GetType().Name);
			return;
		}

		Dictionary<string, Dictionary<string, string>> resources = SwrveDataManager.GetResourcesByClass(classes[0].ItemClass);

		if (resources == null)
		{
			return;
		}

		foreach (KeyValuePair<string, Dictionary<string, string>> resource in resources)
		{
			SwrveClassItem item = GetInstance(resource.Key) as SwrveClassItem;

			if (item != null)
			{
				item.mUID = resource.Key;
				FillResources(item, resource.Key);
			}
		}
	}

	public virtual object GetInstance(string uid)
	{
		return null;
	}

	public virtual List<object> GetAllInstance()
	{
		return new List<object>();
	}

	/// <summary>
	/// A missing key, or a value that does not convert to the field's type, keeps the field's
	/// current value.
	/// </summary>
	private static void FillResources(object target, string uid)
	{
		for (Type type = target.GetType(); type != null; type = type.BaseType)
		{
			foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				SwrveResourceAttribute[] resources = (SwrveResourceAttribute[])field.GetCustomAttributes(typeof(SwrveResourceAttribute), false);

				if (resources.Length > 0)
				{
					field.SetValue(target, SwrveDataManager.GetProperty(uid, resources[0].ResourceName, field.GetValue(target), field.FieldType));
				}
			}
		}
	}
}
