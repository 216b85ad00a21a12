/*
 * View contract with two initializers: InitRetention, and InitAchievementReward, which takes the
 * texture and amount that IComeBackGiftModel exposes.
 */
using UnityEngine;

namespace BelsaZa
{
    public interface IComeBackGiftView : IGUIView
    {
        void InitRetention ();

        void InitAchievementReward (Texture resourceTexture, int resourceAmount);
    }
}
