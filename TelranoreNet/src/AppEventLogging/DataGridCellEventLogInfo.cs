/*
 * Describes a data grid row event for the log. The control is always reported as "Grid row", and
 * the extra info identifies the item the row shows, such as a message, destination device, alert,
 * trip card or call history entry.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Telranor.eNet.Alert;
using Telranor.eNet.Messenger;
using Telranor.eNet.Tracking;
using Telranor.eNet.Video.History;

namespace Telranor.eNet.AppEventLogging
{
    public class DataGridCellEventLogInfo : ControlEventLogInfo
    {
        public DataGridCellEventLogInfo(ControlEventType _eventType, DataGridCell _control) : base(_eventType, _control)
        {

        }

        public override string GetControlName()
        {
            return "Grid";
        }

        public override string GetControlTypeName()
        {
            return "row";
        }

        public override string GetEventInfo()
        {
            string info = string.Empty;

            DataGridCell dataGridCell = control as DataGridCell;

            if (dataGridCell != null)
            {
                // The row item is read from the cell's ContentPresenter. If the content is not a
                // presenter, or the item is none of the known types, the info stays empty and only
                // the window context is logged.
                ContentPresenter contentPresenter = dataGridCell.Content as ContentPresenter;

                if (contentPresenter != null)
                {
                    // Each type check is separate, so if an item matched more than one, the last
                    // matching check sets the text.
                    Message message = contentPresenter.Content as Message;
                    if (message != null)
                    {
                        info = string.Format("Message Id = {0} TransactionId = {1}", message.Id, message.TransactionId);
                    }

                    Device device = contentPresenter.Content as Device;
                    if (device != null)
                    {
                        info = string.Format("Destination #{0}", device.Id);
                    }

                    AlertViewModel alertViewModel = contentPresenter.Content as AlertViewModel;
                    // An alert view model whose Alert is null is skipped.
                    if (alertViewModel != null && alertViewModel.Alert != null)
                    {
                        info = string.Format("Alert {0} #{1}", alertViewModel.Alert.Type, alertViewModel.Alert.ItemId);
                    }

                    TripCard tripCard = contentPresenter.Content as TripCard;
                    if (tripCard != null)
                    {
                        // The GUID is written in its default ToString format.
                        info = "Trip card: TripGuid = " + tripCard.TripGuid.ToString();
                    }

                    CallHistoryItemViewModel callHistoryItemViewModel = contentPresenter.Content as CallHistoryItemViewModel;
                    if (callHistoryItemViewModel != null)
                    {
                        info = "Call history " + callHistoryItemViewModel.ToFrom;
                    }
                }
            }

            return info;
        }
    }
}
