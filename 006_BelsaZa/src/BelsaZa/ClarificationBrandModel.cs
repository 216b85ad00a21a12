/*
 * Model for the clarification brand screen; it holds no data and has no behavior.
 */
namespace BelsaZa
{
	using UnityEngine;
	using System;

	public sealed class ClarificationBrandModel : IDisposable, IGUIModel, IClarificationBrandModel
	{
        public ClarificationBrandModel()
        {

        }
        public void Dispose()
		{
		}
    }
}
