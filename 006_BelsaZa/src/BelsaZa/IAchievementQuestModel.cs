/*
 * Achievement quest model that lists achievement families, raises UpdateEvent notifications whose
 * signature matches the view's OnEvent, and reports whether Facebook is connected.
 */
using System;
using System.Collections.Generic;

namespace BelsaZa
{
	public interface IAchievementQuestModel : IGUIModel
	{
		List<AchievementsFamily> AchievementGroups
		{
			get;
		}

		event Action<UpdateEvent> OnEvent;

		bool IsFacebookConnected();
	}
}
