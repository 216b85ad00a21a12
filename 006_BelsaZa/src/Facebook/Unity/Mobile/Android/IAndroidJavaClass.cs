/*
 * Contract for invoking static methods by name on a Java class.
 */
namespace Facebook.Unity.Mobile.Android
{
    internal interface IAndroidJavaClass
    {
        void CallStatic(string methodName, params object[] args);

        T CallStatic<T>(string methodName);
    }
}
