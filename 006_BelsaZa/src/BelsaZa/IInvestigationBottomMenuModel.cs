/*
 * Model contract for the investigation bottom menu, with actions for the world map, market,
 * options and daily quest.
 */
using System;

namespace BelsaZa
{
    public interface IInvestigationBottomMenuModel : IDisposable, IGUIModel
    {
        void LoadWorldmap ();

        void OpenMarket ();

        void OpenOption ();

        void OnDailyQuestClicked ();


    }
}
