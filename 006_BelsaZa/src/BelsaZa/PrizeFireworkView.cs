/*
 * Shows a prize firework with its icon and a plus-prefixed quantity, using either the paid or the
 * default effect.
 */
using UnityEngine;
using UnityEngine.UI;

using BelsaZa;
using DarkTonic.MasterAudio;

namespace BelsaZa
{
  [GUIAttribute(typeof(PrizeFireworkPresenter))]
  public class PrizeFireworkView : GUIBaseView, IPrizeFireworkView
  {
    const string Sound1 = "Daily_Gift_Gauge";
    const string Sound2 = "Task_Complete";

    [SerializeField]
    GameObject mPaidFX;

    [SerializeField]
    GameObject mDefaultFX;

    [SerializeField]
    Image mIcon;

    [SerializeField]
    Text mQuantity;

    protected PrizeFireworkPresenter Presenter { get { return mPresenter as PrizeFireworkPresenter; } }

    public Sprite Icon { set { mIcon.sprite = value; } }

    public int Quantity { set { mQuantity.text = "+" + value.ToStringWithThousandsSeparator(); } }

    public void SetAsPaid(bool paid)
    {
      // Exactly one of the two effect objects is active: a paid prize shows the paid effect, an
      // unpaid one the default.
      mPaidFX.SetActive(paid);
      mDefaultFX.SetActive(!paid);
    }

    public void PlaySound()
    {
      // Both cues start at once; the second does not wait for the first to finish.
      MasterAudio.PlaySoundAndForget(Sound1);
      MasterAudio.PlaySoundAndForget(Sound2);
    }
  }
}
