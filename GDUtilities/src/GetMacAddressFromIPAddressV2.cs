/*
 * Looks up a local network adapter's MAC address through WMI. GetMACAddressFromIP queries every
 * Win32_NetworkAdapterConfiguration and returns the MAC of the first adapter whose IP list
 * contains the trimmed ip. An empty ip matches the first adapter that holds any address. Adapters
 * without a MAC are skipped, and any WMI or other error yields an empty string.
 */
using System;
using System.Management;
using System.Security;


namespace GDUtilities
{
    public class GetMacAddressFromIPAddressV2
    {
        public GetMacAddressFromIPAddressV2()
        { }

        public static String GetMACAddressFromIP(String ip)
        {
            String output;
            try
            {
                ManagementObjectSearcher objMOS = new ManagementObjectSearcher("SELECT * FROM Win32_NetworkAdapterConfiguration");
                ManagementObjectCollection objMOC = objMOS.Get();

                Boolean assigned = false;

                foreach (ManagementObject objMO in objMOC)
                {
                    if (objMO["IPAddress"] != null)
                    {
                        // An adapter's addresses are joined with "." only to test whether it holds
                        // any; it matches when any one of them equals ip.
                        String ipAddress = String.Join(".", (String[])objMO["IPAddress"]);

                        if (!ipAddress.Equals(""))
                        {
                            if (!ip.Equals(""))
                            {
                                // An exact string match against each entry, so ip must be written
                                // the same way the adapter reports it; IPv4 and IPv6 entries sit
                                // in the same array.
                                if (Array.IndexOf((String[])objMO["IPAddress"], ip.Trim()) >= 0)
                                {
                                    assigned = true;
                                }
                            }
                            else
                                assigned = true;

                        }

                        if (assigned == true)
                        {
                            if (objMO["macaddress"] == null || objMO["macaddress"].Equals(""))
                            {
                                continue;
                            }
                            output = (String)objMO["macaddress"];
                            return output;
                        }
                        assigned = false;
                    }
                }
                output = "";
            }

            catch (Exception ex)
            {
                // Errors, including a null ip, end in an empty string rather than an exception.
                output = "";
            }


            return output;
        }
    }



}
