using System;

namespace BelsaZa
{
    /// <summary>
    /// Names a stand-in model class for a view.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class MockModelAttribute : Attribute
    {
        public MockModelAttribute(Type mockModelType)
        {
            MockModelType = mockModelType;
        }

        public Type MockModelType { get; private set; }
    }
}
