/*
 * Connects a device-case view to its model. Case-list and selected-case requests from the view go
 * to the model along with the view's format and compression choices, and for selected cases its
 * audio choice too. Model notifications then update the view's title, case list and status text. A
 * request counter is shared between the selected-case handler and the retrieval-complete handler.
 * It drives continuous mode, where each completed retrieval starts the next request for as long as
 * the view's continuous option stays checked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DataTransfer;
using Domain;

namespace Presenter
{
    public class DeviceCasePresenter
    {
        private IDeviceCaseModel model;
        private IDeviceCaseView view;
        public DeviceCasePresenter(IDeviceCaseModel model, IDeviceCaseView view)
        {
            this.model = model;
            this.view = view;

            // view events
            view.SubscribeGetCaseList(new EventDelegate(ViewGetCaseListHandler));
            view.SubscribeGetSelectedCases(new EventDelegate(ViewGetSelectedCasestHandler));

            // model events
            model.SubscribeDeviceSelect(new ObjectDelegate(ModelDeviceSelectHandler));
            model.SubscribeCommStatus(new ObjectDelegate(ModelCommStatusHandler));
            model.SubscribeSelectedCasesRetrieved(new EventDelegate(ModelSelectedCasesRetrievedHandler));
        }

        // ---- view event handlers ----
        private void ViewGetCaseListHandler()
        {
            // The model returns the list directly. An empty result leaves the view's current list
            // as it was instead of replacing it with nothing.
            List<DeviceCaseEntry> caseList = model.RequestCaseList(view.FormatJson, view.Compression);
            if (caseList.Count() > 0)
                view.CaseList = caseList;
        }

        // request my selected cases as json or xml
        private int mRequestCount;
        /// <summary>
        /// Starts a new run by resetting the shared counter. In continuous mode the first header
        /// reads "Continuous Request 1". Otherwise the count shown in the view stays "0".
        /// </summary>
        private void ViewGetSelectedCasestHandler()
        {
            mRequestCount = 0;
            if (view.ContinuousModeChecked)
                view.CommStatusMessage(String.Format("\n----- Continuous Request {0} -----", ++mRequestCount));
            view.ContinuousReqestCount = mRequestCount.ToString();

            model.RequestSelectedCases(view.FormatJson, view.Compression, view.RetrieveAuduio);
        }

        // ---- model event handlers ----
        // a device has been selected
        private void ModelDeviceSelectHandler(Object obj)
        {
            DeviceConnection dc = obj as DeviceConnection;
            // A newly selected device makes the old list obsolete, so the title is updated and the
            // list is cleared until the next request.
            view.CaseListTitle = "Case List for " + dc.Name;
            view.CaseList = null;
        }

        // comm status update
        private void ModelCommStatusHandler(Object obj)
        {
            view.CommStatusMessage(obj as String);
        }

        // selected cases have been retrieved
        private void ModelSelectedCasesRetrievedHandler()
        {
            // if continuous request mode has been acknowledged, request the selected cases again
            if (view.ContinuousModeChecked)
            {
                // Each completed retrieval bumps the counter before asking again, so the headers
                // go 2, 3, 4 after the first. Unchecking the option stops the loop once the
                // current retrieval reports back.
                view.ContinuousReqestCount = (++mRequestCount).ToString();
                view.CommStatusMessage(String.Format("\n----- Continuous Request {0} -----", mRequestCount));
                model.RequestSelectedCases(view.FormatJson, view.Compression, view.RetrieveAuduio);
            }
        }
    }
}
