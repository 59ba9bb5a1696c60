/*
 * Defines the contract for a server that listens on a port with a timeout, can be started and
 * stopped, and reports file transfers, status lookups and failures through events. DunError passes
 * an IDunErrorInfo that describes the failure.
 */
using System;
using System.Net.Sockets;

namespace RALBEREN.EvmeFen.Transfer
{
  public interface IDunServer
  {
    int Port { get; }
    int TimeoutInSeconds { get; }
    
    void Start();
    void Stop();

    bool Stopped { get; }
 
    event FileTransferStartedHandler FileTransferStarted;
    event NewFileHandler NewFileReceived;
    event GetCustomerStatusHandler GetCustomerIdStatus;
    event GetDistributionListStatusHandler GetDistributionListStatus;

    event DunErrorHandler DunError;
  }

  public interface IDunErrorInfo
  {
    Exception Ex { get; set; }
    ZdrResponse Response { get; set; } 
    Socket Socket { get; set; }
    SocketError SocketError { get; set; }
    string Description { get; set; }
  }

  public delegate void DunErrorHandler(IDunErrorInfo error);
}
