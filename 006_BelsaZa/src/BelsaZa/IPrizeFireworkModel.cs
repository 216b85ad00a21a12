/*
 * Model contract for a prize firework, exposing a paid flag, an icon and a quantity.
 */
using System;
using UnityEngine;

namespace BelsaZa
{
    public interface IPrizeFireworkModel : IDisposable, IGUIModel
    {
        bool IsPaid { get; }
        Sprite Icon { get; }
        int Quantity { get; }
    }
}
