/*
 * Declares a callback that takes a list of Device destinations and exposes its window and closed
 * state.
 */
using System.Collections.Generic;
using System.Windows;

namespace Telranor.eNet.Messenger
{
    public interface IDestinationCallback
    {
        bool IsClosed { get; }
        Window Window { get; }
        void SetDestinations(List<Device> destinations);
    }
}
