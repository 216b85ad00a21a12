/*
 * View contract with write-only icon and quantity, a paid flag setter, and a sound.
 */
using UnityEngine;

namespace BelsaZa
{
    public interface IPrizeFireworkView : IGUIView
    {
        Sprite Icon { set; }
        int Quantity { set; }

        void SetAsPaid (bool paid);

        void PlaySound ();
    }
}
