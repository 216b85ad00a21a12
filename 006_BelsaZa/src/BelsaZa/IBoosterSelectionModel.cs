/*
 * Booster selection model: the launch controller, whether the strategic booster is learned, and a
 * BoosterType-to-int map of the shape InitializeBoosters accepts.
 */
using System.Collections.Generic;

namespace BelsaZa
{
	public interface IBoosterSelectionModel : IGUIModel
	{
		HoLaunchController LaunchController
		{
			get;
		}

		bool IsStrategicBoosterLearned
		{
			get;
		}

		Dictionary<BoosterType, int> BoosterValues
		{
			get;
		}
	}
}
