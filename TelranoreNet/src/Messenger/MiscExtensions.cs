/*
 * Converts between string lists and separator-joined strings, and maps device types to PubNub
 * device types.
 */
using System.Collections.Generic;
using PubNubSdk;

namespace Telranor.eNet.Messenger
{
  public static class MiscExtensions
  {
    public static string ToCombinedString(this List<string> list, char separator = ';')
    {
      var combinedString = "";
      for (var i = 0; i < list.Count; i++)
      {
        combinedString += list[i];
        if (i < list.Count - 1)
          combinedString += $"{separator}";
      }
      return combinedString;
    }

    public static List<string> ToStringList(this string combinedString, char separator = ';', bool trimWhiteSpace = true)
    {
      var list = new List<string>();
      // Each field is trimmed if asked and empty ones are dropped, so "a; ;b;" gives ["a","b"];
      // empty entries do not survive a round trip through ToCombinedString.
      var fields = combinedString.Split(new[] { separator.ToString() }, System.StringSplitOptions.None);
      foreach (var field in fields)
      {
        var item = field;
        if (trimWhiteSpace)
          item = field.Trim();
        if (!string.IsNullOrEmpty(item))
          list.Add(item);
      }

      return list;
    }

    public static DeviceType ToPubNubDeviceType(this Device.Types type)
    {
      switch (type)
      {
        // EnetMessenger and Support map to Apple, the same as the iOS type; every type not listed
        // maps to Unknown.
        case Device.Types.EnetMessenger:
        case Device.Types.Support:
          return DeviceType.Apple;
        case Device.Types.EnetMessenger_Ios:
          return DeviceType.Apple;
        case Device.Types.EnetMessenger_Android:
          return DeviceType.Android;
        default:
          return DeviceType.Unknown;
      }
    }
  }
}
