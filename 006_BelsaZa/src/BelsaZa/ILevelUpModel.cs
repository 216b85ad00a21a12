/*
 * Model contract for level up, exposing the user level and an animation destination.
 */
using System;
using UnityEngine;

namespace BelsaZa
{
    public interface ILevelUpModel : IDisposable, IGUIModel
    {
        int UserLevel { get;  }

        Vector3 AnimDestination{ get; }
    }
}
