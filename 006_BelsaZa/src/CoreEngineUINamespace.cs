// Satisfies `using CoreEngine.UI;` (GUIManager, Facebook_FullscreenPopupPresenter): 004 declares it, but 006 does not reference 004.
namespace CoreEngine.UI { }
