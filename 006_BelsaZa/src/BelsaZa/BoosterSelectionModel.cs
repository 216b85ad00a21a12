namespace BelsaZa
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Model for booster selection panel.
    /// </summary>
    public sealed class BoosterSelectionModel : IDisposable, IBoosterSelectionModel
    {
        /// <summary>
        /// The launch controller.
        /// </summary>
        private HoLaunchController mController;

        /// <summary>
        /// Initializes a new instance of the <see cref="BoosterSelectionModel"/> class.
        /// DO NOT USE - only here to have the editor not throw a warning about a missing parameterless constructor (Code Analysis)
        /// </summary>
        public BoosterSelectionModel()
        {
            // Fixed fallback costs so the parameterless instance has a value for every booster
            // type.
            this.IsStrategicBoosterLearned = true;
            this.BoosterValues = new Dictionary<BoosterType, int>();
            this.BoosterValues.Add(BoosterType.BulletTime, 500);
            this.BoosterValues.Add(BoosterType.DoubleHint, 1500);
            this.BoosterValues.Add(BoosterType.RandomTactic, 500);
            this.BoosterValues.Add(BoosterType.x6Combo, 3000);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BoosterSelectionModel"/> class.
        /// </summary>
        /// <param name="controller">Reference to lauch controller.</param>
        /// <param name="learned">True if strategic boosters have been learned already.</param>
        public BoosterSelectionModel(HoLaunchController controller, bool learned)
        {
            this.BoosterValues = new Dictionary<BoosterType, int>();
            var econConfig = SwrveConfig.Get<EconomyConfig>();
            var hhConfig = SwrveConfig.Get<HappyHoursConfig>();

            // Costs come from economy config with any active happy hour cash modifier applied.
            this.BoosterValues.Add(BoosterType.BulletTime, hhConfig.ApplyResourceModifier(econConfig.StrategicBoosterValue(BoosterType.BulletTime), ResourceType.Cash, false, true));
            this.BoosterValues.Add(BoosterType.DoubleHint, hhConfig.ApplyResourceModifier(econConfig.StrategicBoosterValue(BoosterType.DoubleHint), ResourceType.Cash, false, true));
            this.BoosterValues.Add(BoosterType.RandomTactic, hhConfig.ApplyResourceModifier(econConfig.StrategicBoosterValue(BoosterType.RandomTactic), ResourceType.Cash, false, true));
            this.BoosterValues.Add(BoosterType.x6Combo, hhConfig.ApplyResourceModifier(econConfig.StrategicBoosterValue(BoosterType.x6Combo), ResourceType.Cash, false, true));
            this.mController = controller;
            this.IsStrategicBoosterLearned = learned;
        }

        /// <summary>
        /// Gets the launch controller.
        /// </summary>
        public HoLaunchController LaunchController
        {
            get
            {
                return this.mController;
            }
        }

        /// <summary>
        /// Gets a value indicating whether strategic booster has been learned.
        /// </summary>
        public bool IsStrategicBoosterLearned { get; private set; }

        /// <summary>
        /// Gets boosters and their costs/values.
        /// </summary>
        public Dictionary<BoosterType, int> BoosterValues { get; private set; }

        /// <summary>
        /// Dispose of system resources.
        /// </summary>
        public void Dispose()
        {
            this.mController = null;
        }
    }
}
