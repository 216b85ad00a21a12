/*
 * Tags a class with the one articy object Type it wraps; allowed once per class and not inherited
 * by subclasses.
 */
using System;

[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
public sealed class AssociatedArticyObjectAttribute : Attribute
{
    public AssociatedArticyObjectAttribute(Type associatedType)
    {
        this.AssociatedType = associatedType;
    }

    public Type AssociatedType { get; private set; }
}
