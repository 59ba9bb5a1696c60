/*
 * A ScrollViewer subclass whose only member is an empty constructor.
 */
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;

namespace Telranor.eNet.Workflow.Controls
{
    internal class CaseWindowScrollViewer : ScrollViewer
    {
        public CaseWindowScrollViewer()
        {
        }
    }
}
