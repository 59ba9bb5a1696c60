/*
 * Connects a client-connection view to its model in both directions. The constructor subscribes to
 * the view's connect and disconnect events and to the model's connect, disconnect, failure,
 * receive and message events, then fills the address and port fields from stored properties. A
 * connect request saves the entered address and port under the same property keys that were read,
 * then passes them to the model. The model's events are turned into status text and the enabled
 * state of the connect control.
 */
using System;
using Domain;

namespace Presenter
{
    public class ClientConnectionPresenter
    {
        private IClientConnectionModel model;
        private IClientConnectionView view;

        public ClientConnectionPresenter(IClientConnectionModel model, IClientConnectionView view)
        {
            this.model = model;
            this.view = view;

            view.SubscribeConnectEvent(new EventDelegate(HandleViewConnectEvent));
            view.SubscribeDisconnectEvent(new EventDelegate(HandleViewDisconnectEvent));

            model.SubscribeConnectSuccess(new ObjectDelegate(HandleModelConnectSuccess));
            model.SubscribeDisconnect(new EventDelegate(HandleModelDisconnect));
            model.SubscribeConnectFailure(new ObjectDelegate(HandleModelConnectFailure));
            model.SubscribeReceiveEvent(new ObjectDelegate(HandleModelReceiveEvent));
            model.SubscribeMessageEvent(new ObjectDelegate(HandleModelMessageEvent));

            // These are the same keys that HandleViewConnectEvent writes, so the last address and
            // port used are shown here.
            view.ServerUrl = TdrProperties.GetProperty("ServerIp","");
            view.ServerPort = TdrProperties.GetProperty("ServerPort");
        }

        #region View Event Handlers

        private void HandleViewConnectEvent()
        {
            // The values are stored before the connection attempt, so they are remembered even if
            // the connection then fails.
            TdrProperties.SetProperty("ServerIp", view.ServerUrl);
            TdrProperties.SetProperty("ServerPort", view.ServerPort);
            model.ConnectToServer(view.ServerUrl, view.ServerPort);
        }

        private void HandleViewDisconnectEvent()
        {
            model.DisconnectFromServer();
        }

        #endregion

        #region Model Event Handlers

        /// <summary>
        /// obj must be a string array holding the address at index 0 and the port at index 1.
        /// </summary>
        private void HandleModelConnectSuccess(object obj)
        {
            string[] urlPort = obj as string[];
            view.AddStatus(string.Format("Connected to {0} on port {1}",urlPort[0],urlPort[1]));
            view.MainStatus(string.Format("Connected to server {0} on port {1}", urlPort[0], urlPort[1]));
            // Connect stays disabled while connected and is enabled again only by
            // HandleModelDisconnect.
            view.ConnectEnabled = false;
            view.ShowClientConnection();
        }

        private void HandleModelDisconnect()
        {
            view.AddStatus("Disconnected");
            view.MainStatus("");
            view.ConnectEnabled = true;
        }

        private void HandleModelConnectFailure(object obj)
        {
            // The payload is an object array of address, port and Exception, in that order. Both
            // the exception message and its stack trace are written to the status.
            object[] urlPortEx = obj as object[];
            view.AddStatus(string.Format("Failed connection to {0} on port {1}: {2}\r\n{3}",
                urlPortEx[0] as string,urlPortEx[1] as string,(urlPortEx[2] as Exception).Message,(urlPortEx[2] as Exception).StackTrace));
        }

        private void HandleModelReceiveEvent(object obj)
        {
            // The time is taken once, so the full and short forms carry the same timestamp. For
            // example, with DisplayFullMessage off and a five-character message, the log shows
            // "Received message (length: 5)".
            DateTime now = DateTime.Now;

            // Get data
            if (view.DisplayFullMessage)
            {
                // Display it
                view.AddStatus(string.Format("\r\n{0} Received message:\r\n {1}", now.ToLongTimeString(), obj as string));
            }
            else
                view.AddStatus(string.Format("\r\n{0} Received message (length: {1})", now.ToLongTimeString(), (obj as string).Length));
        }

        private void HandleModelMessageEvent(object obj)
        {
            view.AddStatus(obj as string);
        }

        #endregion
    }
}
