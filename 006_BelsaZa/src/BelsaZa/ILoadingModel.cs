/*
 * Model contract for the loading screen. Begin and End each have an overload taking a callback,
 * CallDepth and IsReady report state, and events mark begin, end, show, hide and fade end.
 */
using System;

/// <summary>
/// For loading screen
/// </summary>
namespace BelsaZa
{
    public interface ILoadingModel : IDisposable, IGUIModel
    {
        event Action BeginLoadEvent;

        event Action EndLoadEvent;

        event Action ShowLoadEvent;

        event Action HideLoadEvent;

        event Action EndFadeEvent;

        int CallDepth { get; }

        bool IsReady { get; }

        void Begin ();

        void Begin (Action onReady);

        void End ();

        void End (Action onDone);

        void OnViewReady ();

        void OnViewDone ();

        void OnEndFade ();
    }
}
