/*
 * Booster selection view: it toggles its panel, fills boosters from a BoosterType-to-int map and
 * rechecks activation.
 */
using System.Collections.Generic;

namespace BelsaZa
{
	public interface IBoosterSelectionView : IGUIView
	{
		void SetPanelActive(bool active);

		void InitializeBoosters(Dictionary<BoosterType, int> values);

		void CheckBoosterActivation();
	}
}
