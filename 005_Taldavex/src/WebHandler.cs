using System.Collections;

namespace Taldavex
{
    /// <summary>
    /// Carries a Request to the server; the returned coroutine ends after it settled the request.
    /// </summary>
    public interface IWebHandler
    {
        IEnumerator Send(Request rq);
    }

    public abstract class WebHandler : IWebHandler
    {
        public abstract IEnumerator Send(Request rq);
    }
}
