using System;

/// <summary>
/// For the Test View
/// </summary>
namespace BelsaZa
{
    /// <summary>
    /// Sample model for the template screen.
    /// </summary>
    public interface IMVP_SampleModel : IDisposable, IGUIModel
    {
        /// <summary>
        /// Test
        /// </summary>
        string TitleText { get; set; }

        /// <summary>
        /// Test
        /// </summary>
        void Save ();

    }
}
