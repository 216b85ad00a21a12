/*
 * Wraps a keyed data dictionary as an entity with an identifier and a version. EntityId and
 * Version are cached datums stored on the entity's own dictionary. Cached datums requested without
 * a container, and all components, are kept under its "Private" section, with each group's
 * components in that group's nested dictionary under Private.
 */
using System;
using System.Collections.Generic;
using Taldavex.Promise;

namespace Taldavex.Data
{
	public class DataEntity : DataComponent
	{
		public DataEntity ( string entityId, IDictionary<string, object> data = null ) : base ( data )
		{
			// Runs after the base constructor has taken data, so the given entityId replaces any
			// EntityId already present in data.
			this.EntityId.Set ( entityId );
		}

		protected IDictionary<string, object> Private
		{
			get
			{
				return this.InternalJson ( "Private" );
			}
		}

		protected IDictionary<string, object> Public
		{
			get
			{
				return this.InternalJson ( "Public" );
			}
		}

		public Datum<string> EntityId
		{
			get
			{
				return this.GetOrCreateCachedDatum (
					0, 
					"EntityId", 
					() => "", 
					this
				);
			}
		}

		public Datum<long> Version
		{
			get
			{
				return this.GetOrCreateCachedDatum (
					0, 
					"Version", 
					() => 0L, 
					this
				);
			}
		}

		public static T Deserialize<T>(string entityId, IDictionary<string,object> data) where T : DataEntity
		{
			try {
				// Any failure in the matching (string, dictionary) constructor yields null rather
				// than an exception.
				return (T) Activator.CreateInstance(typeof(T), entityId, data);
			} catch ( Exception ) {
				return null;
			}
		}

		protected override Datum<DataComponent> GetComponent ( string groupName, string componentName, Func<IDictionary<string, object>, DataComponent> defaultComponentProvider )
		{
			return this.GetComponentDatum (
				groupName + "/" + componentName,
				this.Private.InternalJson(groupName),
				componentName,
				defaultComponentProvider
			);
		}

		protected override CachedDatum<T> GetOrCreateCachedDatum<T> ( int version, string name, Func<T> valueInitializer, IDictionary<string, object> container = null )
		{
			if (container == null) container = this.Private;
			return base.GetOrCreateCachedDatum(version, name, valueInitializer, container);
		}

		private static void AOTFix(DataEntity en)
		{
			en.GetOrCreateCachedDatum<double> (0, null, null);
			en.GetOrCreateCachedDatum<bool> (0, null, null);
			en.GetOrCreateCachedDatum<int> (0, null, null);
		}
	}
}
