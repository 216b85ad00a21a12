using Taldavex.Data;
using Taldavex.Promise;

namespace Taldavex
{
    /// <summary>
    /// A store of data entities by id, answering through promises.
    /// </summary>
    public interface AsyncDataEntityCache
    {
        IPromise<T> GetAsync<T>(IContext ctx, string entityId) where T : DataEntity;

        IPromise SetAsync(IContext ctx, string entityId, DataEntity entity);
    }
}
