/*
 * Model contract for a lacking-resource popup, reporting which ResourceType is lacking and
 * offering DoNeedVipAction.
 */
using System;

namespace BelsaZa
{
    public interface ILackResourceModel : IDisposable, IGUIModel
    {
        ResourceType GetLackingResource ();

        void DoNeedVipAction ();
    }
}
