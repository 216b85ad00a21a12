/*
 * Provides observable value holders: an abstract Datum<T> with read and write access and change
 * events, plus constant, versioned (kept in a JSON-style dictionary) and calculated
 * (delegate-backed) variants. Writes go through Set, which calls the subclass's InternalSet and
 * raises OnChanged only when the value read back differs. Every typed change also raises the
 * untyped event, so other holders can listen without knowing T.
 */
using System;
using System.Collections.Generic;

namespace Taldavex.Data
{
    /// <summary>
    /// This exists as an optimization tool.
    /// When you find that you have a value that someone in you object will always be using, but that might change during gameplay, use this
    /// For example, objects position, states, names, etc
    /// </summary>
    public abstract class Datum<T> : IDatum
    {
        public delegate void ChangedEventHandler(T oldValue, T newValue);

        protected ChangedEventHandler mOnChanged;

        protected Action mUntypedOnChanged;

        /// <summary>
        /// The typed handler starts with a forwarder to the untyped one, so UntypedOnChange
        /// subscribers hear every typed change, and neither delegate is null when invoked.
        /// </summary>
        protected Datum()
        {
            mUntypedOnChanged = delegate { };
            mOnChanged = delegate(T oldVal, T newVal) { mUntypedOnChanged(); };
        }

        public event ChangedEventHandler OnChanged
        {
            add { mOnChanged += value; }
            remove { mOnChanged -= value; }
        }

        public event Action UntypedOnChange
        {
            add { mUntypedOnChanged += value; }
            remove { mUntypedOnChanged -= value; }
        }

        public abstract T Get();

        public virtual void Set(T newValue)
        {
            // The value is read back after InternalSet instead of using the argument, so the event
            // reports what the store actually returns; for a VersionedDatum a non-string value
            // goes through serialization and back.
            var oldValue = Get();
            InternalSet(newValue);
            newValue = Get();

            // Equal values, two nulls included, raise no event.
            if (!EqualityComparer<T>.Default.Equals(oldValue, newValue))
            {
                mOnChanged(oldValue, newValue);
            }
        }

        protected abstract void InternalSet(T newValue);

        public T Value
        {
            get { return Get(); }
            set { Set(value); }
        }

        // The game's part compares a datum with a value (energy >= cost) as it would its value.
        public static implicit operator T(Datum<T> datum)
        {
            return datum.Get();
        }
        
        static void AOTFix()
        {
            Datum<string>.ChangedEventHandler x = null;
            x(string.Empty, string.Empty);
        }
    }

    public class ConstantDatum<Type> : Datum<Type>
    {
        // added so the compiler doesn't suggest "mark as constant"
        private readonly Type InternalValue;

        public ConstantDatum(Type value)
        {
            InternalValue = value;
        }

        public override Type Get()
        {
            return InternalValue;
        }

        /// <summary>
        /// Writing to a constant always throws, so neither Set nor the Value setter can be used on
        /// it.
        /// </summary>
        protected override void InternalSet(Type newValue)
        {
            throw new NotImplementedException();
        }
    }

    public static class Constants
    {
        /// <summary>
        /// Shared read-only instances: they can be passed wherever a Datum is expected, but any Set
        /// on them throws.
        /// </summary>
        public static readonly Datum<int> IntMax = new ConstantDatum<int>(int.MaxValue);
        public static readonly Datum<int> IntMin = new ConstantDatum<int>(int.MinValue);
        public static readonly Datum<int> IntZero = new ConstantDatum<int>(0);

        public static readonly Datum<string> EmptyString = new ConstantDatum<string>("");
    }

    public class VersionedDatum<Type> : Datum<Type>
    {
        private readonly string Version;
        private readonly string Name;
        private readonly Func<Type> DefaultValueProvider;
        private readonly JsonExtensions.Getter<Type> Getter;
        private readonly JsonExtensions.Setter<Type> Setter;

        public VersionedDatum(int version, string name, Func<Type> defaultValueProvider, JsonExtensions.Getter<Type> getter, JsonExtensions.Setter<Type> setter)
        {
            // Version 0 maps to the empty group name, which the group getter and setter treat as
            // the container root; version 3 with name "hp" reads and writes container["v3"]["hp"].
            Version = version == 0 ? "" : "v" + version;
            Name = name;
            DefaultValueProvider = defaultValueProvider;
            Getter = getter;
            Setter = setter;
        }

        public VersionedDatum(int version, string name, Func<Type> defaultValueProvider, IDictionary<string, object> container)
            : this(version, name, defaultValueProvider, container.GroupGetter<Type>(), container.GroupSetter<Type>())
        {
        }

        public override Type Get()
        {
            // The default provider is called on every read, because its result is passed to the
            // getter eagerly whether or not a value is stored.
            return Getter(Version, Name, DefaultValueProvider());
        }

        protected override void InternalSet(Type newValue)
        {
            Setter(Version, Name, newValue);
        }
    }

    public class CalculatedDatum<T> : Datum<T>
    {
        private readonly Func<T> Getter;
        private readonly Action<T> Setter;

        public CalculatedDatum(Func<T> getter, Action<T> setter = null)
        {
            Getter = getter;
            Setter = setter;
        }

        public override T Get()
        {
            return Getter();
        }

        protected override void InternalSet(T newValue)
        {
            // Without a setter the datum is read-only and Set throws NotImplementedException.
            if (Setter != null)
                Setter(newValue);
            else
                throw new NotImplementedException();
        }
    }
}
