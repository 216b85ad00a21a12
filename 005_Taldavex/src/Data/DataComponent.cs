using System;
using System.Collections.Generic;

namespace Taldavex.Data
{
    /// <summary>
    /// DataComponents are typed accessors to IDictionaries<string, object> that are guaranteed to remain the same.
    /// For Example:
    /// DataComponent mContainer = ... /// From somewhere :)
    /// int myRandomInt = mContainer.GetAs("My Random Int", 14);
    /// myRandomInt is guaranteed to be the same object/value no matter where you get it unless you do mContainer.Set("My Random Int", ...);
    /// This allows you to have UnityEvents "OnChangedMyRandomInt" without having to worry about lifetime of the object.
    /// This object has been designed to be paired with Json objects interchangeably.
    /// </summary>
    public class DataComponent : Dictionary<string, object>
    {
        /// <summary>
        /// One datum per name, so every caller shares the same instance and its subscribers.
        /// </summary>
        protected IDictionary<string, IDatum> mDatums;

        /// <summary>
        /// Copies data (when given) into this component.
        /// </summary>
        public DataComponent(IDictionary<string, object> data = null)
            : base(data ?? new Dictionary<string, object>())
        {
            mDatums = new Dictionary<string, IDatum>();
        }

        /// <summary>
        /// This exists so that the compiler generates the type definition (providing all the necessary methods) at some point
        /// This is required because IL2CPP doesn't do generics at runtime.
        /// ************* IMPORTANT *************
        /// Please keep all types used in GetOrCreateDatum instantiated here so that the system can work in IL2CPP around AOT
        /// </summary>
        static void AOTFix(DataComponent dc)
        {
            dc.GetOrCreateCachedDatum<int>(0, null, null);
            dc.GetOrCreateCachedDatum<float>(0, null, null);
        }
        
        /// <summary>
        /// Gets (or creates if none found using the initializer provided) THE datum of the provided type and name
        /// This will always return the same instance no matter when called, and will throw if it finds one of a different type instead.
        /// This function exists so that we can cache and reuse IDatums and effectively decrees memory creation and (re)usage
        /// </summary>
        /// <param name="datumName">Unique identifier for which datum to find</param>
        /// <param name="datumInitializer">An initializer function which returns a new object if none exists</param>
        protected T GetOrCreateDatum<T>(string datumName, Func<T> datumInitializer) where T : class, IDatum
        {
            // The initializer runs only on the first request for a name. Later calls with a
            // different T throw instead of replacing the datum.
            var datum = mDatums.GetValueOrAddDefault(datumName, () => datumInitializer());

            var typedDatum = datum as T;

            if (typedDatum == null)
                throw new Exception(string.Format(
                    "A datum named `{0}` already existed with inapropriate type. Current: `{1}`, Expected: `{2}`",
                    datumName, datum.GetType(), typeof (T)));

            return typedDatum;
        }

        protected virtual CachedDatum<T> GetOrCreateCachedDatum<T>(int version,
            string name,
            Func<T> valueInitializer,
            IDictionary<string, object> container = null)
        {
            container = container ?? this;
            // The cache is keyed by name only, so the same name used with two different containers
            // returns the first datum.
            return GetOrCreateDatum(name, () => new CachedDatum<T>(version, name, valueInitializer, container));
        }

        /// <summary>
        /// The forms without a version keep the value under its plain name (version 0) in the default container.
        /// The option does not change where the value is kept: a datum travels with its entity wherever that is saved.
        /// </summary>
        protected CachedDatum<T> GetOrCreateCachedDatum<T>(string name, Func<T> valueInitializer, IDictionary<string, object> container = null)
        {
            return GetOrCreateCachedDatum(0, name, valueInitializer, container);
        }

        protected CachedDatum<T> GetOrCreateCachedDatum<T>(DatumOption option, string name, Func<T> valueInitializer)
        {
            return GetOrCreateCachedDatum(0, name, valueInitializer);
        }

        protected bool HasDatum(string name)
        {
            return mDatums.ContainsKey(name);
        }

        protected T GetDatum<T>(string name) where T : class, IDatum
        {
            return (T)mDatums[name];
        }

        protected Datum<DataComponent> GetComponent(
            IDictionary<string, object> container,
            string componentName,
            Func<IDictionary<string, object>, DataComponent> defaultComponentProvider)
        {
            return GetComponentDatum(componentName, container, componentName, defaultComponentProvider);
        }

        protected Datum<DataComponent> GetComponentDatum(
            string datumName,
            IDictionary<string, object> container,
            string componentName,
            Func<IDictionary<string, object>, DataComponent> defaultComponentProvider)
        {
            object val;
            return GetOrCreateDatum(
                datumName,
                () => new CalculatedDatum<DataComponent>(
                    () =>
                    {
                        // A missing entry is created from the provider with null. An existing
                        // plain dictionary is wrapped by the provider and replaces the raw entry.
                        val = container.GetValueOrAddDefault(componentName, () => defaultComponentProvider(null));
                        var dataComponent = val as DataComponent;
                        if (dataComponent == null)
                        {
                            dataComponent = defaultComponentProvider(val as IDictionary<string, object>);
                            container[componentName] = dataComponent;
                        }
                        return dataComponent;
                    }
                    ));
        }

        protected virtual Datum<DataComponent> GetComponent(string componentName, Func<IDictionary<string, object>, DataComponent> defaultComponentProvider)
        {
            return GetComponent(this, componentName, defaultComponentProvider);
        }

        protected virtual Datum<DataComponent> GetComponent(string groupName, string componentName, Func<IDictionary<string, object>, DataComponent> defaultComponentProvider)
        {
            // Creates the group if it is missing.
            var container = this.InternalJson(groupName);
            return GetComponentDatum(groupName + "/" + componentName, container, componentName, defaultComponentProvider);
        }
    }
}
