/*
 * Bonus hit zone on the stab bar that can play a "Win" trigger on its multiplier animator.
 */
using UnityEngine;

public class BonusKillingField : KillingField
{
    [SerializeField]
    private Animator mMultiplierAnimator;

    public void PlayBonusAnimation()
    {
        mMultiplierAnimator.SetTrigger("Win");
    }
}
