using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace BelsaZa
{
    public class FortuneWheelPresenter : GUIPresenter
    {

        public FortuneWheelPresenter()
        {

        }

        private IFortuneWheelView View
        {
            get { return mView as IFortuneWheelView; }
        }
        private IFortuneWheelModel Model
        {
            get { return mModel as IFortuneWheelModel; }
        }

        /// <summary>
        /// The index of the prize to land the needle
        /// </summary>
        public int WinningPrizeIndex
        {
            get { return Model.WinningPrizeIndex; }
        }

        /// <summary>
        /// The prize symbols and its order to map an array with textures
        /// </summary>
        public IList<string> WheelPrizes
        {
            get { return Model.WheelOrdering; }
        }

        /// <summary>
        /// The quantity of the prize.
        /// </summary>
        public int WinningPrizeQuantity
        { get { return Model.WinningPrizeQuantity; } }

        /// <summary>
        /// It is master ho or wordmap
        /// </summary>
        public bool IsFiveStarsWheel
        {
            get { return Model.IsFiveStarsWheel; }
        }

        public float WorldmapFreeWheelDelay
        {
            get { return Model.WorldmapFreeWheelDelay; }
        }


        public IFortuneWheelTutorialSceneController TutorialController
        {
            get
            {
                return Model.TutorialController;
            }
        }

        /// <summary>
        /// The price of the extra spin
        /// </summary>
        public string SecondSpinPrice
        {
            get
            {
                return Model.ExtraSpinPrice;
            }
        }

        /// <summary>
        /// only on worldmap
        /// </summary>
        public bool PaidSpin { get { return Model.PaidSpin; } }

        public override void OnViewConnected()
        {
            base.OnViewConnected();
            View.Init(Model.IsMegaWheel);
            Model.OnMegaWheelBought += OnMegaWheelBought;
            Model.OnPurchaseFailed += View.OnPurchaseFailed;
        }

        /// <summary>
        /// Get the prize images from the Mapping (you only need the name as a string)
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public Texture GetPrizeImage(string name)
        {
            return Model.GetPrizeImage(name);
        }

        /// <summary>
        /// Called once the extra wheel is given: hides the mega button and starts the wheel
        /// </summary>
        public void OnMegaWheelBought()
        {
            View.HideMegaButton();
            View.StartWheel();
        }

        /// <summary>
        /// Init the wheel as a mega wheel. So this cannot be purchased again and only the resources given on 
        /// the purchase are the ones in the mega wheel. 
        /// </summary>
        public void InitMegaWheel()
        {
            Model.InitMegaWheel();
        }

        /// <summary>
        /// Closes the gui
        /// </summary>
        public void Close()
        {
            (View as GUIBaseView).CloseGui();
        }

        /// <summary>
        /// Called when you click on the button to purchase the extra spin.
        /// It can ve Worldmap or Master HO prices
        /// </summary>
        public void OnMegaWheelClicked(Transform wheelButton)
        {
            Model.ConfirmSecondSpin(wheelButton);
        }

        /// <summary>
        /// If the result is golden so you can never get a free result in the second spin
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public bool PrizeIsGolden(int index)
        {
            return Model.PrizeIsGolden(index);
        }

        public void CancelMoneyPayload()
        {
            Model.CancelMoneyPayload();
        }
		public bool CanBuyWheel()
		{
			return Model.CanBuyReward();
		}

        public bool FreeSecondSpinGiven()
        {
            return Model.FreeSecondSpinGiven;
        }
    }
}
