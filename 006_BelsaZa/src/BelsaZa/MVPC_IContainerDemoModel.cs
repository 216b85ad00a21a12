/*
 * Demo model contract: a string property plus one buy call per currency, each taking an integer
 * quantity.
 */
using System;
using BelsaZa;
using UnityEngine;

namespace BelsaZa
{
/// <summary>
/// MV IContainer demo.
/// </summary>
public interface MVPC_IContainerDemoModel : IDisposable, IGUIModel
{
    string Dummy { get; set; }
    
    void BuySocialCoin(int quantity);

    void BuySoftCash(int quantity);

    void BuyHardCash(int quantity);
}
}
