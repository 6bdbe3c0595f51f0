// The half of OMClientAddin that VSTO generates: the host creates the add-in with its factory and a service
// provider serving the Outlook application; the Globals fields and the ribbon and form region collections.
namespace BrareMex.Client.OutlookAddin
{
    public sealed partial class OMClientAddin : Microsoft.Office.Tools.Outlook.OutlookAddInBase
    {
        internal Microsoft.Office.Interop.Outlook.Application Application;

        public OMClientAddin(Microsoft.Office.Tools.Outlook.Factory factory, System.IServiceProvider serviceProvider)
            : base(factory, serviceProvider)
        {
            Globals.Factory = factory;
            Globals.OMClientAddin = this;
            Application = (Microsoft.Office.Interop.Outlook.Application)serviceProvider.GetService(typeof(Microsoft.Office.Interop.Outlook.Application));
            InternalStartup();
        }

        internal object[] GetFormRegions()
        {
            return new object[0];
        }
    }

    internal sealed partial class Globals
    {
        private static OMClientAddin _OMClientAddin;
        private static ThisRibbonCollection _ThisRibbonCollection;
        private static ThisFormRegionCollection _ThisFormRegionCollection;
    }

    internal sealed class ThisRibbonCollection
    {
        internal ThisRibbonCollection(Microsoft.Office.Tools.Ribbon.RibbonFactory factory)
        {
        }
    }

    internal sealed class ThisFormRegionCollection
    {
        internal ThisFormRegionCollection(object[] formRegions)
        {
        }
    }
}
