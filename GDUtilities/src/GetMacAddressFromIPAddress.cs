/*
 * Finds the line naming a MAC address for a remote IP by running nbtstat -A and scanning its
 * output. GetMacAddress returns that whole trimmed line rather than the bare address. It returns
 * an empty string when the IP doesn't parse or when no line mentions a MAC address.
 */
using System;
using System.Management;
using System.Security;
using System.Diagnostics;


namespace GDUtilities
{
    public class GetMacAddressFromIPAddress
    {
        public GetMacAddressFromIPAddress()
        { }

        public string GetMacAddress(string IPAddress)
        {
            string strMacAdd=string.Empty;
            
            try
            {
                string output=string.Empty;

                System.Net.IPAddress parsedAddress;
                // Unparseable input returns empty without starting a process, and only the parsed
                // form reaches the command line.
                if (!System.Net.IPAddress.TryParse(IPAddress, out parsedAddress))
                {
                    return strMacAdd;
                }

                ProcessStartInfo start = new ProcessStartInfo();
                Process p = new Process();
                start.FileName = "nbtstat";
                start.RedirectStandardInput = false;
                start.RedirectStandardOutput = true;
                start.Arguments = "-A " + parsedAddress.ToString();
                start.UseShellExecute = false;
                p = Process.Start(start);
               
                int i = -1;
                while (i <= -1)
                {
                    // The first pass checks the empty starting string. After that, each line read
                    // is searched case-insensitively until one contains "mac address".
                    i = output.Trim().ToLower().IndexOf("mac address", 0);

                    if (i > -1)
                    {
                        break;
                    }

                    output = p.StandardOutput.ReadLine();
                    if (output == null)
                    {
                        output = string.Empty;
                        break;
                    }

                }

                p.WaitForExit();
                strMacAdd=output.Trim();
               
            }
            catch(Exception ex)
            {
                throw ex;
            }

            return strMacAdd;
            
        }
    }
}
