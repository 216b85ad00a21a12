/*
 * Binds ExtractSubstanceMinigame and its RLD settings to the base instance type under the name
 * "ExtractSubstance".
 */
using CoreEngine;
using CoreEngine.BundleManager;
using CoreEngine.Data;

namespace Minigames.ExtractSubstance
{
	public class ExtractSubstanceInstance : BaseInstance<ExtractSubstanceMinigame,ExtractSubstanceMinigame.RLD>
	{

		public override string MinigameName { get { return "ExtractSubstance" ; } }

	}



}
