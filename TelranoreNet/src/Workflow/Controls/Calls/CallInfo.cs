using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using NLog;
using Telranor.eNet.Workflow.Service;

namespace Telranor.eNet.Workflow.Controls.Calls
{
    /// <summary>
    /// One entry of a start-call action: the title shown in the menu, the kind of call
    /// ("Video", "Audio", "Ask" or "OneTimeLinkZoom") and whom it calls.
    /// </summary>
    public class CallInfo
    {
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

        public string Title { get; set; }
        public CallType Type { get; set; }
        public List<Destination> Destinations { get; set; }
        public bool ShowContactsMenu { get; set; }

        public bool IsOneTimeLinkZoom => Type == CallType.OneTimeLinkZoom;

        /// <summary>
        /// A one-time-link Zoom call invites guests by link: it takes no destinations and no
        /// contacts menu.
        /// </summary>
        public bool IsInvalid { get; private set; }

        public static CallInfo FromJson(JToken callInfoToken, TemplateControl templateControl)
        {
            var callInfo = new CallInfo
            {
                Title = callInfoToken.ParseString("title") ?? "",
                Type = Enum.TryParse(callInfoToken.ParseString("type"), true, out CallType type) ? type : CallType.Video,
                Destinations = callInfoToken.ParseArray("destinations", Destination.FromJson, templateControl),
                ShowContactsMenu = callInfoToken.ParseBool("showContactsMenu")
            };

            if (callInfo.IsOneTimeLinkZoom && callInfo.Destinations.Count > 0)
            {
                _logger.Error($"Call info '{callInfo.Title}': a one-time-link Zoom call takes no destinations");
                callInfo.IsInvalid = true;
            }
            if (callInfo.IsOneTimeLinkZoom && callInfo.ShowContactsMenu)
            {
                _logger.Error($"Call info '{callInfo.Title}': a one-time-link Zoom call shows no contacts menu");
                callInfo.IsInvalid = true;
            }

            return callInfo;
        }
    }
}
