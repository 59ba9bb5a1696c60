/*
 * Parses a named team group from JSON: its destinations list and an add mode whose text is mapped
 * to AddMode.
 */
using Telranor.eNet.Workflow.Service;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Telranor.eNet.Workflow.Controls.Team
{
    public class TeamGroup
    {
        public string Name { get; set; }

        public List<Destination> Destinations { get; set; }

        public AddMode AddMode { get; set; }

        public static TeamGroup FromJson(JToken teamGroupControl, TemplateControl templateControl)
        {
            return new TeamGroup
            {
                Name = teamGroupControl.ParseString("name"),
                Destinations = teamGroupControl.ParseArray("destinations", Destination.FromJson, templateControl),
                AddMode = StringToAddMode(teamGroupControl.ParseString("addMode")),
            };
        }

        /// <summary>
        /// Matching ignores case after ToLower, so "REPLACE" gives Replace. A null, empty or
        /// unrecognised text falls back to Append.
        /// </summary>
        public static AddMode StringToAddMode(string text)
        {
            return text?.ToLower() switch
            {
                "replace" => AddMode.Replace,
                "ask" => AddMode.Ask,
                "append" => AddMode.Append,
                _ => AddMode.Append,
            };
        }
    }
}
