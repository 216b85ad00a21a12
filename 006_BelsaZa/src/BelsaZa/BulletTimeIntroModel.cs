/*
 * Stateless GUI model for the bullet-time intro; construction and disposal do nothing.
 */
#region

using System;

#endregion

namespace BelsaZa
{
	public sealed class BulletTimeIntroModel : IDisposable, IGUIModel, IBulletTimeIntroModel
	{
        public BulletTimeIntroModel()
		{
		}

		public void Dispose()
		{
		}
	}
}
