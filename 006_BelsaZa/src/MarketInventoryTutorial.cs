/*
 * Teaches the market inventory by opening the energy shortage popup, giving the player one medium
 * energy pack and having them use it. Play starts a coroutine that waits for the energy market to
 * open, then shows a halo view and starts the explanation box through base.Play, focused on its
 * continue button. Pressing continue flies the resource icon into the "marketinventory" item, adds
 * the pack and completes the step. The next explanation focuses the item's use button, whose click
 * records the lesson, saves, restores the borrowed material and closes everything.
 * mOnExplanationAppear is rewired between two handlers to tell the first explanation from the
 * second.
 */
using BelsaZa;
using Taldavex;
using Taldavex.Promise;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using UnityEngine.EventSystems;

public class MarketInventoryTutorial : Tutorial
{
    /// <summary>
    /// Sorting layer shared by the tutorial canvas and the halo view, with order 7 applied to the
    /// halo.
    /// </summary>
    private const string HaloLayer = "GUI";
    private const int HaloOrder = 7;
    private InvestigationMenuController mController;
    private TutorialHaloView mHaloView;
    private MarketInventoryItemController mInventoryItem;
    private Material mOriginalMaterial;
    private Material mOutlineMaterial;
    private Image mItemUseButton;

    public const string TutorialExplanationLocalId = "market_inventory_tutorial";

    public MarketInventoryTutorial(TutorialData data, InvestigationMenuController controller) :
        base(controller.TutorialBoxContainer)
    {
        // The container is lowered by 300 units here and raised by the same 300 once the
        // explanation box finishes closing in OnUseClicked.
        mContainer.GetComponentInParent<Canvas>().sortingLayerName = HaloLayer;
        mController = controller;
        InitializeValues(data);
        
        mExplanationBoxSide = TaskData.Side.White;
        mContainer.transform.position = new Vector2(mContainer.transform.position.x, mContainer.transform.position.y - 300);
        
        mTutorialGuiInModal = true;
        mIsContinueButtonActive = true;
    }

    public override void Play()
    {
        CoreEngine.CoroutineHelper.StartCoroutine(Start());
    }

    private IEnumerator Start()
    {
        // Waits past the current frame before opening the popup; the market callback is registered
        // before the popup opens so the open event reaches OnMarketOpen.
        yield return new WaitForEndOfFrame();
        yield return new WaitForSeconds(0);
        MarketController.RegisterOnOpenCompleted(ResourceType.Energy, OnMarketOpen);
        mController.OpenLackingResourcePopup(ResourceType.Energy, () => {});
        mResourceToGive = ResourceType.Energy;
        mGiftAmount = 1;

        mOnExplanationAppear += OnExplanationAppear;
    }

    private void OnMarketOpen()
    {
        ShowFocusHalo();
        MarketController.UnregisterOnOpenCompleted(ResourceType.Energy, OnMarketOpen);
        
    }

    private void ShowFocusHalo()
    {
        var haloModel = new TutorialHaloModel();
    
        GUIManager.ShowUI<TutorialHaloView>(haloModel, () => {}, true, mController.HaloMaskContainer).ThenAsync<object>(
            haloView =>
            {
                mHaloView = haloView;
                mHaloView.ChangeSortingValues(HaloLayer, HaloOrder);
                
                HaloTarget haloTarget = HaloTargetManager.GetHaloTargetByID("marketinventory");
                mInventoryItem = haloTarget.GetComponent<MarketInventoryItemController>();
    
                // base.Play runs only after the halo view and the inventory item are found, so
                // mInventoryItem is set before the continue button can be pressed.
                base.Play();
    
                mExplanationBoxModel.RegisterOnContinueButtonPressed(OnContinueClicked);
    
                FocusHaloController.InstantiateHalo("marketinventory");
                return Deferred<object>.Success(null);
            }).Done();
    }

    private void OnExplanationAppear()
    {
        mOnExplanationAppear -= OnExplanationAppear;

        // Grabs the continue button's outline material so OnSecondExplanationAppear can put the
        // same outline on the item's use button; this handler therefore has to run first.
        mOutlineMaterial = mExplanationBoxView.ContinueButton.GetComponentInChildren<UIFX.UISpriteOutline>()
            .gameObject.GetComponent<Image>().material;

        ApplyFocus(mExplanationBoxView.ContinueButton,true, true, true, 0f, ()=>{
            mExplanationBoxView.IsActive = true;
        },0f);
    }

    private void OnContinueClicked()
    {
        mExplanationBoxModel.UnregisterOnContinueButtonPressed(OnContinueClicked);
        // Subscribed here so the next explanation to appear goes to the use-button step, since
        // OnExplanationAppear has already unsubscribed itself.
        mOnExplanationAppear += OnSecondExplanationAppear;

        RemoveFocus();
        mIsContinueButtonActive = false;
        mExplanationBoxView.IsActive = false;

        Image icon = mInventoryItem.TutorialItemImageRect.GetComponent<Image>();
        Vector3 sourceVector3 = mExplanationBoxView.GetResourceIconGameObject().GetComponent<RectTransform>().position;
        Vector3 destinationVector3 = mInventoryItem.TutorialItemImageRect.position;
        
        // Animates one copy of the explanation box's resource sprite, sized like the item image's
        // sprite, from the box's icon to the inventory item, and then calls OnTranslationEnd.
        ResourceTranslationFXGenerator
            .LaunchAnimationSequence(icon.sprite.rect.size, 1, sourceVector3, destinationVector3, OnTranslationEnd,
                false, null, null, mExplanationBoxView.GetResourceIconSprite(), 0.25f);
    }

    private void OnTranslationEnd()
    {
        // The pack is added only once the animation lands, so the inventory change and the item
        // feedback appear together.
        SaveData.InventoryData.AddInventoryItem(EconomyConfig.EnergyPackType.Medium, 1, false);
        mInventoryItem.StartFeedback();
        mInventoryItem.PulseIcon();
        CompleteStep();
    }

    private void OnSecondExplanationAppear()
    {
        mOnExplanationAppear -= OnSecondExplanationAppear;
        mInventoryItem.RegisterTutorialOnUseClicked(OnUseClicked);
        mItemUseButton = mInventoryItem.TutorialUseButton.GetComponentInChildren<UIFX.UISpriteOutline>().gameObject
            .GetComponent<Image>();
        // The original material is kept so OnUseClicked can restore it, and RectRelativeUV1 stays
        // off while the borrowed outline material is in place.
        mOriginalMaterial = mItemUseButton.material;
        mItemUseButton.material = mOutlineMaterial;
        mInventoryItem.TutorialUseButton.GetComponentInChildren<RectRelativeUV1>().enabled = false;
        ApplyFocus(mInventoryItem.TutorialUseButton, true, true, true, 0f, () =>
        {
            mInventoryItem.gameObject.AddComponent<GraphicRaycaster>();
        }, 0);
    }

    private void OnUseClicked()
    {
        // The learned flag is set and saved before any of the tutorial visuals are torn down.
        FTUEUtils.FTUEData.MarketInventoryLearned.Set(true);
        TaldavexSingleton.Context.Save(false);
        mOnExplanationAppear -= OnSecondExplanationAppear;
        mInventoryItem.UnregisterTutorialOnUseClicked(OnUseClicked);
        mItemUseButton.material = mOriginalMaterial;
        mInventoryItem.TutorialUseButton.GetComponentInChildren<RectRelativeUV1>().enabled = true;
        FocusHaloController.CloseHalo();
        mHaloView.CloseGui();
        RemoveFocus();
        CompleteStep();
        // The 300-unit shift from the constructor is undone only when the explanation box finishes
        // closing.
        mExplanationBoxView.OnCloseComplete += () =>
        {
            mContainer.transform.position = new Vector2(mContainer.transform.position.x, mContainer.transform.position.y + 300);
        };
    }
}
