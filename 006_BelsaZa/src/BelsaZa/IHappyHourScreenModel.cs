/*
 * Model contract for the happy hour screen; ShareOnFacebook's onClose callback is optional and
 * defaults to null.
 */
using System;
using UnityEngine;

namespace BelsaZa
{
	public interface IHappyHourScreenModel : IDisposable, IGUIModel
	{
		void ShareOnFacebook (Action onClose = null);
	}
}
