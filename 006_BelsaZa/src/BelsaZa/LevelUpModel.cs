/*
 * Carries the new player level and the screen position used as the level-up animation target. The
 * parameterless constructor leaves level 1 and a zero vector.
 */
using UnityEngine;

namespace BelsaZa
{
    using Taldavex.Context.Datas;

    public sealed class LevelUpModel : System.IDisposable, IGUIModel, ILevelUpModel
    {
        private Vector3 mAnimDestination;
        private int mUserLevel = 1;

        public LevelUpModel() { }
        public LevelUpModel(int newLevel, Vector3 energyPosition)
        {
            mUserLevel = newLevel;
            mAnimDestination = energyPosition;
        }

        public int UserLevel { get { return mUserLevel; } }
        public Vector3 AnimDestination { get { return mAnimDestination; } }

        public void Dispose()
        {
        }        
    }
}
