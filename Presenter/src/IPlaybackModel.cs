/*
 * Declares a model that notifies ObjectDelegate subscribers when playback is shown or the case
 * changes.
 */
namespace Presenter
{
    public interface IPlaybackModel
    {
        void SubscribeShowPlayback(ObjectDelegate listener);
        void SubscribeChangeCase(ObjectDelegate listener);

        void ShowPlayback();
    }
}
