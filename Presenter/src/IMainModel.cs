/*
 * Declares a model that relays raw-data display changes and info or error messages to
 * ObjectDelegate subscribers, and that stores named string properties.
 */
using System;

namespace Presenter
{
    public interface IMainModel
    {
        void SubscribeDisplayRawData(ObjectDelegate lisener);
        void SubscribeDisplayInfo(ObjectDelegate listener);
        void SubscribeDisplayError(ObjectDelegate listener);

        void DisplayRawData(Boolean display);
        void DisplayInfoDialog(String text, String caption);
        void DisplayErrorDialog(String text, String caption);
        void SetProperty(String propName, String propValue);
    }
}
