/*
 * Connects the 12-lead report view to its model. A list request calls the model synchronously,
 * passing the view's JSON flag and compression choice. A device selection in the model changes the
 * list title and clears the shown list. Communication status strings from the model go straight to
 * the view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Domain;

namespace Presenter
{
    public class Device12LeadPresenter
    {
        private IDevice12LeadModel model;
        private IDevice12LeadView view;

        public Device12LeadPresenter(IDevice12LeadModel model, IDevice12LeadView view)
        {
            this.model = model;
            this.view = view;

            // View subscriptions
            view.SubscribeGet12LeadList(new EventDelegate(ViewGet12LeadListHandler));
            view.SubscribeGetSelected12Leads(new EventDelegate(ViewGetSelected12LeadstHandler));

            // Model subscriptions
            model.SubscribeDeviceSelect(new ObjectDelegate(ModelDeviceSelectHandler));
            model.SubscribeCommStatus(new ObjectDelegate(ModelCommStatusHandler));
        }

        #region View Event Handlers

        private void ViewGet12LeadListHandler()
        {
            var leadList = model.Request12LeadList(view.FormatJson,view.Compression);
            // An empty result leaves the list already on display unchanged, rather than blanking
            // it.
            if (leadList.Count() > 0)
            {
                view.Ecg12LeadList = leadList;
            }
        }

        private void ViewGetSelected12LeadstHandler()
        {
            // This call passes the same format and compression settings as the list request but
            // returns nothing to this presenter.
            model.RequestSelected12Leads(view.FormatJson,view.Compression);
        }

        #endregion

        #region Model Event Handlers

        private void ModelDeviceSelectHandler(object obj)
        {
            // obj must be a DeviceConnection; its Name goes into the title.
            DeviceConnection device = obj as DeviceConnection;
            view.Ecg12LeadListTitle = "12 Lead Report List for " + device.Name;
            // Clear the current data from the view
            view.Ecg12LeadList = null;
        }

        private void ModelCommStatusHandler(object obj)
        {
            view.CommStatusMessage(obj as string);
        }
            
        #endregion
    }
}
