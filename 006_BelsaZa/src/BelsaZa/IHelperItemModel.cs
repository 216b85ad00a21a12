/*
 * Model contract for one helper item, holding its helper, item type and side, and raising
 * OnHelperChanged with the Helper.
 */
using System;

namespace BelsaZa
{
    public interface IHelperItemModel : IDisposable, IGUIModel
    {
        event Action<Helper> OnHelperChanged;

        Helper Helper { get; set; }

        HelperItemModel.HelperItemType Type { get; set; }

        TaskData.Side Side { get; set; }

        void SelectItem ();
    }
}
