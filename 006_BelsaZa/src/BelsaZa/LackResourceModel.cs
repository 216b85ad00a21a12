/*
 * Holds the data for the lacking-resource popup: which resource is missing (Star by default) and
 * an action to run when the player asks for VIP. Calling DoNeedVipAction after Dispose throws,
 * because Dispose clears that action.
 */
using System;

namespace BelsaZa
{
	public sealed class LackResourceModel : IDisposable, IGUIModel, ILackResourceModel
	{
		private ResourceType mResourceType = ResourceType.Star;
		private Action mNeedVipAction = () => { };
		
		/// <summary>
		/// A plain `new LackResourceModel()` binds here and not to the optional-parameter overload,
		/// so the fields keep their defaults: Star and an empty action.
		/// </summary>
		public LackResourceModel() {}
		public LackResourceModel(ResourceType resourceType = ResourceType.Star) { mResourceType = resourceType; }
		public LackResourceModel(ResourceType resourceType, Action needVipAction)
		{
			mResourceType = resourceType;
			mNeedVipAction = needVipAction;
		}

		public void Dispose()
		{
			mNeedVipAction = null;
		}
		                
		public ResourceType GetLackingResource()
		{
			return mResourceType;
		}
		
		public void DoNeedVipAction()
		{
			mNeedVipAction();
		}
	}
}
