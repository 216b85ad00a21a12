/*
 * Carries a prize's paid flag, icon and quantity for the prize firework. The parameterless form
 * gives an unpaid prize of 10 with no icon, and Dispose drops the icon reference.
 */
using System;
using UnityEngine;

namespace BelsaZa
{
  public sealed class PrizeFireworkModel : IDisposable, IGUIModel, IPrizeFireworkModel
  {
    public PrizeFireworkModel()
    {
      IsPaid = false;
      Icon = null;
      Quantity = 10;
    }

    public PrizeFireworkModel(bool isPaid, Sprite icon, int quantity)
    {
      IsPaid = isPaid;
      Icon = icon;
      Quantity = quantity;
    }

    public bool IsPaid { get; private set; }

    public Sprite Icon { get; private set; }

    public int Quantity { get; private set; }

    public void Dispose()
    {
      Icon = null;
    }
  }
}
