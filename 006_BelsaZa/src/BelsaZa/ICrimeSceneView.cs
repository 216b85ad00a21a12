using System.Collections.Generic;

namespace BelsaZa
{
    /// <summary>
    /// View for the thumbnails of the hidden-object scenes in a crime scene, each keyed by its
    /// TaskData.
    /// </summary>
    public interface ICrimeSceneView : IGUIView
    {
        /// <summary>
        /// Inits the HO thumbnails state and visibility status
        /// </summary>
        void InitializeHoThumbnails (HashSet<TaskData> hiddenObjectsData);

        /// <summary>
        /// Changes the state of the ho thumbnail corresponding to the given data 
        /// </summary>
        void ChangeThumbnailType (TaskData hoData, IList<TaskData> tasks);

        /// <summary>
        /// The availability of a given ho has changed
        /// </summary>
        void HOAvailabilityChanged (TaskData ho);

        /// <summary>
        /// Cheat hook; the index refers to an exotic scene slot.
        /// </summary>
        void CheatUnlockExoticHO (int index);

        /// <summary>
        /// Plays the thumbnail animation, then marks the view as ready.
        /// </summary>
        void PlayThumbnailAnimAndReady ();
    }
}
