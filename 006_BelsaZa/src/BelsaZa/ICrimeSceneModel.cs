/*
 * Model contract for the crime scene screen, which holds the set of HO task scenes and raises
 * events when an HO's type or availability changes. Its event payloads match ICrimeSceneView:
 * OnHoTypeChanged carries the same TaskData and task list that ChangeThumbnailType takes, and
 * HOAvailabilityChangedEvent carries the TaskData that HOAvailabilityChanged takes.
 */
using System.Collections.Generic;
using System;

namespace BelsaZa
{
    public interface ICrimeSceneModel : IDisposable, IGUIModel
    {
        event Action<TaskData, IList<TaskData>> OnHoTypeChanged;

        event Action<TaskData> HOAvailabilityChangedEvent;

        event Action<int> CheatUnlockExoticHO;

        event Action OnUnlockLKTaskAvailable;

        HashSet<TaskData> HiddenObjectsScenes { get; }

        bool IsAvailable (TaskData ho);

        bool IsExoticAvailable (HiddenObjectExoticSceneData ho);

        void PlayHO (IList<TaskData> tasks);

        void HoStateChangeEnded (int position);

        void UnlockLK (int position);

        /// <summary>
        /// Registers a callback for an int position, the same kind of position that
        /// HoStateChangeEnded and UnlockLK take.
        /// </summary>
        void RegisterOnHoStateChangeEnded (int position, Action callback);

        void CheatUnlockHO (int index);

        void CheatMasterHO (int index);
    }
}
