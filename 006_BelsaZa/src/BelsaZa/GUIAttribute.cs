using System;

namespace BelsaZa
{
    /// <summary>
    /// Names the presenter that GUIManager creates for a view class.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class GUIAttribute : Attribute
    {
        public GUIAttribute(Type presenterType)
        {
            PresenterType = presenterType;
        }

        public Type PresenterType { get; private set; }
    }
}
