/*
 * Passes reward data and actions between the model and OnScreenRewardView, which reads the type
 * and amount back through these getters in Initialize.
 */
using UnityEngine;

namespace BelsaZa
{
	public class OnScreenRewardPresenter : GUIPresenter
	{
		public OnScreenRewardPresenter()
        {
		}

		IOnScreenRewardView View { get { return mView as IOnScreenRewardView; } }
		IOnScreenRewardModel Model { get { return mModel as IOnScreenRewardModel; } }

        public override void OnViewConnected()
        {
            base.OnViewConnected();
            // Initialize runs only after the base connection step, and it pulls its data back
            // through this presenter.
            View.Initialize();
		}

        public ResourceType GetResourceType()
        {
            return Model.GetResourceType();
        }

        public int GetResourceAmount()
        {
            return Model.GetResourceAmount();
        }

		public void OnComplete()
		{
            Model.OnComplete();
		}

        public void LaunchRewardAnim(Sprite rewardIcon)
        {
            Model.LaunchRewardAnim(rewardIcon);
        }
    }
}
