using Domain;
using Presenter;

namespace Model
{
    /// <summary>
    /// This class provides general application features; it is unaware of any PresenterApplicaiton obj but
    /// the Presenter object may communicate with it via events... (ISubject pattern)
    /// </summary>
    public class MainModel : IMainModel
    {
        #region Local Events
        private event ObjectDelegate displayRawDataEvent;
        private event ObjectDelegate displayInfoEvent;
        private event ObjectDelegate displayErrorEvent;
        #endregion

        #region Event Subscription Methods
        public void SubscribeDisplayRawData(ObjectDelegate listener)
        {
            displayRawDataEvent += listener;
        }
        public void SubscribeDisplayInfo(ObjectDelegate listener)
        {
            displayInfoEvent += listener;
        }
        public void SubscribeDisplayError(ObjectDelegate listener)
        {
            displayErrorEvent += listener;
        }
        #endregion

        /// <summary>
        /// Decouples TdrDomain objects from the model's ModelHelper singleton; this cannot happen within TdrDomain because the 
        /// MainModel class is not accessible from that layer...
        /// </summary>
        public MainModel()
        {
            ModelHelper.MainModel = this;
            Domain.TdrProperties.BigEndian = true;
        }

        /// <summary>
        /// Request that the presenter/view display RawDataPopup data associated with the CurrentTreeSelection
        /// </summary>
        public void DisplayRawData(bool display)
        {
            // Each raise does nothing when there are no subscribers. Handlers added through the
            // Subscribe methods are never removed by this class.
            if (displayRawDataEvent != null)
            {
                displayRawDataEvent(display);
            }
        }

        /// <summary>
        /// This method is intended to be a generic UI port for an information dialog that can be referenced by any UI component
        /// </summary>
        /// <param name="text">text to display in the dialog</param>
        /// <param name="caption">caption for the popup</param>
        public void DisplayInfoDialog(string text, string caption)
        {
            if (displayInfoEvent != null)
            {
                // The dialog text and caption are passed as a two-element array in that order,
                // because the delegate carries a single object.
                displayInfoEvent(new string[] { text, caption });
            }
        }

        /// <summary>
        /// This method is intended to be a generic UI port for an error dialog that can be referenced by any UI component
        /// </summary>
        /// <param name="text">text to display in the dialog</param>
        /// <param name="caption">caption for the popup</param>
        public void DisplayErrorDialog(string text, string caption)
        {
            if (displayErrorEvent != null)
            {
                displayErrorEvent(new string[] { text, caption });
            }
        }

        /// <summary>
        /// Invokes the mainmenu model to retrieve a key value pair element
        /// </summary>
        /// <param name="propName">key to element (i.e., option name)</param>
        /// <param name="propValue">value of element (option value)</param>
        public void SetProperty(string propName, string propValue)
        {
            ModelHelper.MainMenuModel.SetProperty(propName, propValue);
        }
    }
}
