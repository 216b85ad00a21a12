/*
 * Picks the Tutorial subclass for the data's type and hands it the controller it needs. Guarded
 * branches test the controller's runtime type and leave the result null on a mismatch.
 * SkipTimeWall also yields null, so callers must handle a null tutorial.
 */
using ArticyEngine.Structures;
using UnityEngine;
using Minigames.KillSyringe;

public class TutorialFactory
{
	public static Tutorial CreateTutorial(TutorialData data, ITutorialSceneController controller)
	{
		// Numbers outside the enum fall through to the default branch.
		Tutorial.Type type = (Tutorial.Type)data.Type;
		Tutorial newTutorial = null;

		switch (type)
		{
			case Tutorial.Type.FocusHoThumbnail:
				// A controller of another type leaves newTutorial null, and null is returned.
				if (controller is InvestigationMenuController)
				{
					newTutorial = new FocusHoThumbnailTutorial(data, controller as InvestigationMenuController);
				}
				break;
			case Tutorial.Type.FocusTodo:
				if (controller is InvestigationMenuController)
				{
					newTutorial = new FocusTodoTutorial(data, controller as InvestigationMenuController);
				}
				break;
			case Tutorial.Type.PickUpObject:
				if (controller is HiddenObjectSceneController)
				{
					newTutorial = new PickUpObjectTutorial(data, controller as HiddenObjectSceneController);
				}
				break;
			case Tutorial.Type.PinchToZoom:
				if (controller is HiddenObjectSceneController)
				{
					newTutorial = new PinchToZoomTutorial(data, controller as HiddenObjectSceneController);
				}
				break;
			case Tutorial.Type.PreviewObject:
				if (controller is HiddenObjectSceneController)
				{
					newTutorial = new PreviewObjectTutorial(data, controller as HiddenObjectSceneController);
				}
				break;
			case Tutorial.Type.UseHelper:
				if (controller is HiddenObjectSceneController)
				{
					newTutorial = new UseHelperTutorial(data, controller as HiddenObjectSceneController);
				}
				break;
			case Tutorial.Type.TacticalBoosters:
				if (controller is HiddenObjectSceneController)
				{
					newTutorial = new TacticalBoostersTutorial(data, controller as HiddenObjectSceneController);
				}
				break;
			case Tutorial.Type.StrategicBoosters:
				if (controller is HoLaunchController)
				{
					newTutorial = new StrategicBoostersTutorial(data, controller as HoLaunchController);
				}
				break;
			case Tutorial.Type.ChooseHelper:
				if (controller is HoLaunchController)
				{
					newTutorial = new ChooseHelperTutorial(data, controller as HoLaunchController);
				}
				break;
			case Tutorial.Type.TextOnly:
				// TextOnly is the only branch passing the controller through with no type test or
				// cast.
				newTutorial = new TextOnlyTutorial(data, controller);
				break;
			case Tutorial.Type.FocusWMMarker:
				// These branches use "as" without a check, so a controller of another type reaches
				// the constructor as null.
				newTutorial = new FocusWorldmapMarkerTutorial(data, controller as WorldMapController);
				break;
			case Tutorial.Type.VideoAds:
				newTutorial = new VideoAdsTutorial (data, controller as InvestigationMenuController );
				break;
			case Tutorial.Type.SkipTimeWall:
				// No tutorial object exists for this type.
				return null;
			case Tutorial.Type.MarketInventory:
				newTutorial = new MarketInventoryTutorial( data, controller as InvestigationMenuController);
				break;
			case Tutorial.Type.KillDialog:
				// Direct casts: a controller of another type throws InvalidCastException here.
				newTutorial = new KillDialogTutorial( data, (KillingBar)controller);
				break;
			case Tutorial.Type.KillSyringe:
				newTutorial = new KillSyringeTutorial( data, (KillSyringeMinigame)controller);
				break;
			default:
				// Falls back to the base Tutorial, whose constructor logs a second error.
				Debug.LogError("Tutorial type not recognized by tutorial factory.");
				newTutorial = new Tutorial(data);
				break;
		}

		return newTutorial;
	}
}
