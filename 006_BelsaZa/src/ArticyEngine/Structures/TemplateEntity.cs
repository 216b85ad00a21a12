using System;
using System.Collections.Generic;
using System.Globalization;
using Access.Interop.Native;

namespace ArticyEngine.Structures
{
	/// <summary>
	/// Base of the template classes: an object of the story store whose members read the
	/// template properties of that object by name. A property the object does not hold reads as
	/// null, 0, an empty reference or an empty strip.
	/// </summary>
	public abstract class TemplateEntity : Entity
	{
		protected TemplateEntity(Reference reference) : base(reference)
		{
		}

		protected string GetText(string propertyName)
		{
			object value = GetProperty(propertyName);
			return value == null ? null : (value as string ?? Convert.ToString(value, CultureInfo.InvariantCulture));
		}

		protected sbyte GetSByte(string propertyName)
		{
			object value = GetProperty(propertyName);
			return value == null ? (sbyte)0 : Convert.ToSByte(value, CultureInfo.InvariantCulture);
		}

		protected int GetInt(string propertyName)
		{
			object value = GetProperty(propertyName);
			return value == null ? 0 : Convert.ToInt32(value, CultureInfo.InvariantCulture);
		}

		protected float GetFloat(string propertyName)
		{
			object value = GetProperty(propertyName);
			return value == null ? 0f : Convert.ToSingle(value, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// A reference property, stored as a reference or as the target's object id.
		/// </summary>
		protected Access.Base.Reference GetReference(string propertyName)
		{
			object value = GetProperty(propertyName);
			if (value is Access.Base.Reference)
			{
				return (Access.Base.Reference)value;
			}
			if (value is Reference)
			{
				return new Access.Base.Reference((Reference)value);
			}
			return new Access.Base.Reference(new Reference(value == null ? Reference.EmptyId : Convert.ToUInt32(value, CultureInfo.InvariantCulture)));
		}

		/// <summary>
		/// A strip property, stored as a strip or as the object ids it holds.
		/// </summary>
		protected ReferenceStrip GetStrip(string propertyName)
		{
			object value = GetProperty(propertyName);
			return value as ReferenceStrip ?? new ReferenceStrip(value as IEnumerable<uint>);
		}

		/// <summary>
		/// The objects of a strip property seen as entities.
		/// </summary>
		protected List<Entity> GetEntities(string propertyName)
		{
			return GetStrip(propertyName).Deserialize<Entity>();
		}
	}
}
