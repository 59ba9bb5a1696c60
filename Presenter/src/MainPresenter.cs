/*
 * Connects a model to a view. The constructor stores both, registers a startup handler with the
 * view and three display handlers with the model, so model events turn into view updates. Raw-data
 * events switch a panel on or off from a boxed Boolean. Info and error events carry a string array
 * holding two items: a message and a caption. At view startup the presenter may show a warning
 * about the audio start adjustment and then saves the user's answer through the model.
 */
using System;
using Domain;

namespace Presenter
{
  public class MainPresenter
  {
    private IMainModel model;
    private IMainView view;

    #region Constructors

    public MainPresenter(IMainModel model, IMainView view)
    {
      this.model = model;
      this.view = view;

      //// start-up processing
      view.SubscribeStartupEvent(new EventDelegate(ViewStartupHandler));

      //// subscribe model event handlers to view
      model.SubscribeDisplayRawData(new ObjectDelegate(ModelDisplayRawDataHandler));
      model.SubscribeDisplayInfo(new ObjectDelegate(ModelDisplayInfoHandler));
      model.SubscribeDisplayError(new ObjectDelegate(ModelDisplayErrorHandler));
    }

    #endregion

    //// EVENT HANDLERS

    // Model event handlers
    public void ModelDisplayRawDataHandler(Object obj)
    {
      view.DisplayRawDataPanel = (Boolean)obj;
    }

    public void ModelDisplayInfoHandler(Object obj)
    {
      string[] info = (string[])obj;
      // The array must hold at least two elements, or indexing throws.
      view.DisplayInfoDialog(info[0], info[1]);
    }

    public void ModelDisplayErrorHandler(Object obj)
    {
      string[] error = (string[])obj;
      view.DisplayErrorDialog(error[0], error[1]);
    }

    // View event handlers
    public void ViewStartupHandler()
    {
      // {0} receives the adjustment type text and {1} the adjustment amount.
      const string msg = "Your Audio Start Adjustment is set to {0} for {1} sec. Using the current TDRViewer software" + 
        " with the lastest X Series CP audio should accurately start the audio with no adjustment. Unless you are" +
        " using this option for development or testing, it is suggested to set the Audio Start Adjustment to " +
        "Ignore using the Audion Options in the Options menu.\n\n" +
        "Do you want to continue to receive this warning on startup when the Audio Start Adjustment is not set to Ignore?";

      if (TdrProperties.AudioOptions.StartTimeAdjustmentType != AudioOptions.StartTimeAdjustmentEnum.Ignore &&
        TdrProperties.AudioOptions.WarnIfNotIgnore)
      {
        bool retval = view.DisplayYesNoDialog(string.Format(msg, 
          TdrProperties.AudioOptions.StartTimeAdjustmentTypeString, TdrProperties.AudioOptions.StartTimeAdjustment),
          "Audio Start Warning");

        // Answering No clears the flag, so later startups skip this dialog.
        TdrProperties.AudioOptions.WarnIfNotIgnore = retval;
        model.SetProperty("AudioWarnIfNotIgnore", TdrProperties.AudioOptions.WarnIfNotIgnore.ToString());
      }
    }
  }
}
