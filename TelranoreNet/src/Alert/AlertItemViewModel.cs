/*
 * Declares a public class with no fields, properties or methods.
 */
namespace Telranor.eNet.Alert
{
    public class AlertItemViewModel
    {

    }
}
