/*
 * View contract for options, initialized with BaseSettings and shown a version string.
 */
namespace BelsaZa
{
    public interface IOptionsView : IGUIView
    {
        void Initialize (OptionsPresenter.BaseSettings settings);

        void SetDisplayedInfo (string version);
    }
}
