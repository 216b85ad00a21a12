namespace BelsaZa
{
    using System;

    public sealed class SpamClickFeedbackModel : IDisposable, IGUIModel, ISpamClickFeedbackModel
    {
        /// <summary>
        /// Dummy starts as an empty string rather than null, and Dispose releases nothing.
        /// </summary>
        public SpamClickFeedbackModel()
        {
            this.Dummy = string.Empty;
        }

        public string Dummy { get; set; }

        public void Dispose()
        { }
    }
}
