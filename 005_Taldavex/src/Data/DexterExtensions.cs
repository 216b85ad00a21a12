/*
 * Offers helpers for JSON-shaped IDictionary<string, object> trees, plus the cached and
 * regenerating datum types built on them. Values are written with SetAs, which serializes
 * non-strings, and read with GetAs, which reverses that by parsing and converting to the type of
 * the default. The group variants do the same inside a child dictionary obtained through
 * InternalJson, with the empty group name meaning the root. GroupGetter and GroupSetter wrap these
 * as delegates for VersionedDatum, which CachedDatum wraps with a cache refreshed by Update;
 * RegeneratedInt adds growth toward a cap, advanced by calling its Update with a tick count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Taldavex.Promise;
using MiniJSON;

namespace Taldavex.Data
{
    /// <summary>
    /// These extensions work on IDictionary<string, object> that are json structures.
    /// </summary>
    public static class JsonExtensions
    {
        // Mark: Basic extensions

        /// <summary>
        /// Returns a child json. If the child doesn't exist, it will be created.
        /// If the child is a string, it will be deserialized and modified accordingly
        /// </summary>
        public static IDictionary<string, object> InternalJson(this IDictionary<string, object> dictionary, string key,
            Func<IDictionary<string, object>> defaultJsonProvider = null)
        {
            // With no provider the default child is an empty dictionary.
            defaultJsonProvider = defaultJsonProvider ?? (() => new Dictionary<string, object>());

            if (dictionary.ContainsKey(key))
            {
                object val = dictionary[key];

                // if it's a json, return it as it is
                var subDictionary = val as IDictionary<string, object>;
                if (subDictionary != null)
                    return subDictionary;

                // Otherwise we create a new json out of the found instance and add it to the JSON
                var newSub = (IDictionary<string, object>)dictionary.GetAs(key, defaultJsonProvider());
                dictionary[key] = newSub;
                return newSub;
            }

            // A missing key gets a new child, which is added and returned.
            return (IDictionary<string, object>)dictionary.GetValueOrAddDefault(key, () => defaultJsonProvider());
        }

        // Untyped Getter/Setters
        public static object GetAs<T>(this IDictionary<string, object> dictionary, string name, T defaultValue)
        {
            // The result is typed object and callers cast it. Attempts run in order: the stored
            // value as is, a JSON parse of a stored string, filling a list or dictionary default,
            // then Convert.ChangeType; a step that cannot apply falls through to the default.
            object value;
            if (dictionary.TryGetValue(name, out value))
            {
                if (value is T)
                    return value;

                String stringData = value as string;
                if (stringData is T)
                    return stringData;

                object obj = null;
                try
                {
                    // Parse failures are swallowed and treated like a null result, which returns
                    // the default.
                    obj = Json.Deserialize(stringData);
                }
                catch
                {
                }
                if (obj == null)
                    return defaultValue;

                if (obj is T)
                    return obj;

                var type = defaultValue.GetType();
                var val = obj as List<object>;
                var defaultList = defaultValue as System.Collections.IList;

                // The parsed elements are converted to the default list's element type and
                // appended to the default instance itself, which is then returned; stored "[1,2]"
                // with default new List<int>() gives that same list holding 1 and 2, after any
                // items it already held.
                if (val != null && defaultList != null)
                {
                    foreach (var element in val)
                        defaultList.Add(Convert.ChangeType(element, type.GetGenericArguments()[0]));
                    return defaultList;
                }

                var dict = obj as System.Collections.IDictionary;
                var defaultDictionary = defaultValue as System.Collections.IDictionary;
                
                // Dictionaries work the same way: keys and values are converted to the default's
                // two generic argument types and added to the default; a key the default already
                // holds makes Add throw.
                if (dict != null && defaultDictionary != null)
                {
                    var arr = type.GetGenericArguments();
                    Type keyType = arr[0];
                    Type valType = arr[1];

                    foreach (var key in dict.Keys)
                        defaultDictionary.Add(Convert.ChangeType(key, keyType), Convert.ChangeType(dict[key], valType));

                    return defaultDictionary;
                }

                try
                {
                    // Scalars end here: SetAs("hp", 7) stores the string "7", and GetAs("hp", 0)
                    // finds a string rather than an int, parses it and converts the number to 7. A
                    // conversion that throws falls back to the default.
                    var cvrt = Convert.ChangeType(obj, type);
                    if (cvrt != null)
                    {
                        return cvrt;
                    }
                }
                catch
                {
                }
            }

            return defaultValue;
        }

        // Untyped Getter/Setters
        public static object GetAs2<T>(this IDictionary<string, object> dictionary, string name, T defaultValue)
        {
            object value;
            if (dictionary.TryGetValue(name, out value))
            {
                if (value is T)
                    return value;

                String stringData = value as string;
                if (stringData is T)
                    return stringData;

                object obj = Json.Deserialize(stringData);
                if (obj == null)
                    return null;
                if (obj is T)
                    return obj;

                var type = defaultValue.GetType();
                var val = obj as List<object>;
                var defaultList = defaultValue as System.Collections.IList;

                if (val != null && defaultList != null)
                {
                    foreach (var element in val)
                        defaultList.Add(Convert.ChangeType(element, type.GetGenericArguments()[0]));
                    return defaultList;
                }

                var dict = obj as System.Collections.IDictionary;
                var defaultDictionary = defaultValue as System.Collections.IDictionary;
                
                if (dict != null && defaultDictionary != null)
                {
                    var arr = type.GetGenericArguments();
                    Type keyType = arr[0];
                    Type valType = arr[1];

                    foreach (var key in dict.Keys)
                        defaultDictionary.Add(Convert.ChangeType(key, keyType), Convert.ChangeType(dict[key], valType));

                    return defaultDictionary;
                }
                var cvrt = Convert.ChangeType(obj, type);
                if (cvrt != null)
                {
                    return cvrt;
                }
                throw new Exception("Serialization does not support " + obj.GetType() + " to " + type);
            }

            return defaultValue;
        }

        /// <summary>
        /// Gets the wanted object from the wanted group
        /// </summary>
        public static object GetFromGroup<T>(this IDictionary<string, object> dictionary, string groupName, string name, T defaultValue)
        {
            // An empty group name reads from the dictionary itself; any other name reads inside
            // the child from InternalJson, which creates that child if it is missing, so even a
            // read can add an empty group.
            var container = groupName == "" ? dictionary : dictionary.InternalJson(groupName);
            return container.GetAs(name, defaultValue);
        }

        /// <summary>
        /// Sets the wanted name to the given value. Values that aren't strings are stored serialized
        /// </summary>
        public static void SetAs(this IDictionary<string, object> dictionary, string name,
            object value)
        {
            // Strings are stored raw and everything else as JSON text, which GetAs undoes; because
            // strings are not quoted, a stored "5" read with an int default comes back as 5.
            dictionary[name] = value is string ? value : Json.Serialize(value);
        }

        /// <summary>
        /// Sets the wanted name to the given value in the given group. If the group doesn't exist, it'll be created
        /// </summary>
        public static void SetInGroup(this IDictionary<string, object> dictionary, string groupName, string name,
            object value)
        {
            // Same group rule as GetFromGroup: an empty group name writes to the root.
            var container = groupName == "" ? dictionary : dictionary.InternalJson(groupName);
            container.SetAs(name, value);
        }

        // GetValueOrDefault for arbitrary Dictionaries
        public static TValue GetValueOrDefault<TKey, TValue>(
            this IDictionary<TKey, TValue> dictionary,
            TKey key,
            Func<TValue> defaultValueProvider)
        {
            TValue value;
            // Unlike GetValueOrAddDefault, a miss leaves the dictionary unchanged; the provider
            // runs only on a miss.
            return dictionary.TryGetValue(key, out value) ? value : defaultValueProvider();
        }

        // GetValueOrAddDefault for arbitrary Dictionaries.
        // If the Key exists, the corresponding Value is returned.
        // If the Key doesn't exists, the Key/Value Pair is added with the Value provided
        // by the DefaultValueProvider. The Value is then returned
        public static TValue GetValueOrAddDefault<TKey, TValue>(
            this IDictionary<TKey, TValue> dictionary,
            TKey key,
            Func<TValue> defaultValueProvider)
        {
            TValue value;

            if (!dictionary.TryGetValue(key, out value))
            {
                // The provider runs only when the key is missing, so a stored instance is reused
                // on later calls and one value is kept per key.
                value = defaultValueProvider();
                dictionary[key] = value;
            }

            return value;
        }

        // Mark: Typed extensions

        // Typed Generic For Container
        public delegate Type Getter<Type>(string groupName, string name, Type defaultValue);
        public static Getter<Type> GroupGetter<Type>(this IDictionary<string, object> container)
        {
            // The delegate keeps a reference to the container and casts GetFromGroup's object
            // result back to Type.
            return (groupName, _name, defaultValue) =>
                (Type)container.GetFromGroup(groupName, _name, defaultValue);
        }

        // Typed Generic For Container
        public delegate void Setter<Type>(string groupName, string name, Type value);
        public static Setter<Type> GroupSetter<Type>(this IDictionary<string, object> container)
        {
            // The third argument is the value written with SetInGroup.
            return (groupName, _name, defaultValue) =>
                container.SetInGroup(groupName, _name, defaultValue);
        }
    }

    /// <summary>
    /// Caches its getter's result until Update runs; mUpdated marks the cache as valid. Changes
    /// made to the backing store by other means are not seen until Update runs, either directly or
    /// through a registered dependency's change event.
    /// </summary>
    public class CachedDatum<T> : CalculatedDatum<T>
    {
        private T mCachedValue;
        private bool mUpdated = false;

        private readonly List<IDatum> Dependencies = new List<IDatum>();

        /// <summary>
        /// Each extra datum becomes a dependency whose change triggers Update.
        /// </summary>
        public CachedDatum(Func<T> getter, Action<T> setter = null, params IDatum[] datums) : base(getter, setter)
        {
            RegisterDependencies(datums);
        }

        public CachedDatum(Datum<T> datum) : this(datum.Get, datum.Set)
        {
            // The wrapped datum is both the read and write path and a dependency, so a Set on it
            // that changes its value refreshes this cache.
            RegisterDependencies(datum);
        }

        public CachedDatum(int version, string name, Func<T> defaultValueProvider, JsonExtensions.Getter<T> getter,
            JsonExtensions.Setter<T> setter) : this(new VersionedDatum<T>(version, name, defaultValueProvider, getter,
            setter))
        {
        }

        public CachedDatum(int version, string name, Func<T> defaultValueProvider,
            IDictionary<string, object> container)
            : this(new VersionedDatum<T>(version, name, defaultValueProvider, container))
        {
        }

        /// <summary>
        /// The option is not used: this is the same as version 0 under the plain name.
        /// </summary>
        public CachedDatum(DatumOption option, string name, Func<T> defaultValueProvider,
            IDictionary<string, object> container)
            : this(0, name, defaultValueProvider, container)
        {
        }

        // destructor that prevents memory leaking
        ~CachedDatum()
        {
            UnregisterDependencies();
        }

        public void Update()
        {
            // Clearing the flag and then reading at once makes the refresh eager, so OnChanged
            // fires here and not at the next read.
            mUpdated = false;
            mCachedValue = Get();
        }

        public override T Get()
        {
            if (!mUpdated)
            {
                // mCachedValue starts as default(T), so the first read of a stored int 5 raises
                // OnChanged(0, 5).
                var oldValue = mCachedValue;
                var newValue = base.Get();
                mCachedValue = newValue;
                mUpdated = true;

                // Compares through the default equality comparer, so null results are handled.
                if (!EqualityComparer<T>.Default.Equals(newValue, oldValue))
                    mOnChanged(oldValue, newValue);
            }

            return mCachedValue;
        }

        protected override void InternalSet(T newValue)
        {
            // A wrapped datum's own change event already triggers Update when its value changed;
            // the explicit Update here also covers setters that raise no event.
            base.InternalSet(newValue);
            Update();
        }

        public override void Set(T newValue)
        {
            // Skips Datum.Set's before-and-after comparison; the change event comes from the
            // refresh in Update.
            InternalSet(newValue);
        }

        public void RegisterDependencies(params IDatum[] datums)
        {
            foreach (var datum in datums)
            {
                Dependencies.Add(datum);
                // Registering the same datum twice subscribes Update twice.
                datum.UntypedOnChange += Update;
            }
        }

        protected void UnregisterDependencies()
        {
            foreach (var datum in Dependencies)
            {
                datum.UntypedOnChange -= Update;
            }
        }
    }

    /// <summary>
    /// An int that grows by RegenAmount every RegenDelay ticks up to RegenCap, with LastUpdate
    /// holding the time up to which growth has been counted. Nothing grows by itself: Update must
    /// be called.
    /// </summary>
    public class RegeneratedInt : CalculatedDatum<int>
    {
        public readonly Datum<long> LastUpdate;

        public readonly Datum<int> RegenCap;
        public readonly Datum<long> RegenDelay;
        public readonly Datum<int> RegenAmount;

        public delegate void RegenEventHandler(int amount);

        protected RegenEventHandler mOnRegen = (a) => { };

        public RegeneratedInt(Datum<long> regenDelayTicks, Datum<int> regenAmount, Datum<int> regenCap,
            Datum<long> lastUpdate, Func<int> getter, Action<int> setter = null) : base(getter, setter)
        {
            LastUpdate = lastUpdate;
            RegenDelay = regenDelayTicks;
            RegenAmount = regenAmount;
            RegenCap = regenCap;
        }

        public RegeneratedInt(Datum<long> regenDelay, Datum<int> regenAmount, Datum<int> regenCap,
            Datum<long> lastUpdate, Datum<int> value) : this(regenDelay, regenAmount, regenCap, lastUpdate, value.Get,
            value.Set)
        {
        }

        public event RegenEventHandler OnRegen
        {
            add { mOnRegen += value; }
            remove { mOnRegen -= value; }
        }

        public void Update(long now = -1)
        {
            // The value -1 stands for the current time, read as DateTime.Now.Ticks; any other
            // value is used as given.
            if (now == -1)
                now = DateTime.Now.Ticks;

            var val = Get();
            var cap = RegenCap.Get();
            // At or above the cap the clock moves to now, so after the value drops, growth counts
            // from that moment and no time spent full is banked.
            if (val >= cap)
            {
                LastUpdate.Set(now);
                return;
            }

            var last = LastUpdate.Get();
            var delay = RegenDelay.Get();
            var amountPerDelay = RegenAmount.Get();

            var dif = now - last;
            // With less than one full delay nothing changes and LastUpdate is kept, so partial
            // time keeps adding up.
            if (dif < delay)
            {
                return;
            }

            // Only whole delays count: with delay 10, amount 2, last 100 and now 135, nOfDelays is
            // 3, dif becomes 30 and amount 6.
            var nOfDelays = dif / delay;
            dif = delay * nOfDelays;
            var amount = amountPerDelay * (int) nOfDelays;

            // When the gain would pass the cap, or is below one step's worth, the value is set to
            // the cap and the clock to now; with cap 20 and value 5, a gain of 20 exceeds the 15
            // of room, so the value becomes 20 and OnRegen reports 15.
            if (amount < amountPerDelay || (cap - val) < amount)
            {
                var regenAmount = cap - val;
                val = cap;
                LastUpdate.Set(now);
                mOnRegen(regenAmount);
            }
            else
            {
                val += amount;
                // The clock moves by whole delays only, so in the example above LastUpdate becomes
                // 130 and the other 5 ticks count toward the next step.
                LastUpdate.Set(last + dif);
                mOnRegen(amount);
            }

            // Writes through the setter, which raises OnChanged if the value changed; a datum
            // built without a setter throws here.
            Set(val);
        }
    }
}
