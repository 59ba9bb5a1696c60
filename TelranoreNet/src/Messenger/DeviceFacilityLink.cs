namespace Telranor.eNet.Messenger
{
    /// <summary>
    /// Says that a device belongs to a facility; DeviceService puts each device into its
    /// facility's Devices by these links.
    /// </summary>
    public class DeviceFacilityLink
    {
        public int DeviceId { get; set; }
        public int FacilityId { get; set; }
    }
}
