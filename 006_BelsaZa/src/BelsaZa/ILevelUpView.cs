/*
 * View contract receiving the same user level and animation destination that the model exposes.
 */
using UnityEngine;

namespace BelsaZa
{
    public interface ILevelUpView : IGUIView
    {
        void Initialize (int userLevel, Vector3 animDestination);
    }
}
