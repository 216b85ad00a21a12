/*
 * Model contract for the connection failure popup, exposing the description that
 * IInternetConnexionFailView.SetDescription accepts.
 */
using System;

namespace BelsaZa
{
    public interface IInternetConnexionFailModel : IDisposable, IGUIModel
    {
        string Description { get; }
    }
}
