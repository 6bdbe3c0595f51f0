// Stand-in for Microsoft.Office.Core and VSTO (Microsoft.Office.Tools): the ribbon interfaces, MsoBarPosition,
// the factories and the add-in base that Outlook's host creates and starts. Only what the add-in calls.
using System;

namespace Microsoft.Office.Core
{
    public interface IRibbonExtensibility { string GetCustomUI(string RibbonID); }
    public interface IRibbonUI { void InvalidateControl(string ControlID); }
    public interface IRibbonControl { string Id { get; } object Context { get; } string Tag { get; } }
    public enum MsoBarPosition { msoBarLeft = 0, msoBarTop = 1, msoBarRight = 2, msoBarBottom = 3, msoBarFloating = 4, msoBarPopup = 5, msoBarMenuBar = 6 }
}

namespace Microsoft.Office.Tools.Ribbon
{
    public class RibbonFactory { }
}

namespace Microsoft.Office.Tools.Outlook
{
    public class Factory
    {
        public Ribbon.RibbonFactory GetRibbonFactory() { return new Ribbon.RibbonFactory(); }
    }

    /// <summary>The add-in's base: the host creates the add-in with a factory and a service provider that
    /// serves the Outlook application, then calls OnStartup, GetRibbonExtensibility and OnShutdown.</summary>
    public abstract class OutlookAddInBase
    {
        public event EventHandler Startup;
        public event EventHandler Shutdown;

        protected OutlookAddInBase(Factory factory, IServiceProvider serviceProvider) { }

        protected virtual object CreateRibbonExtensibilityObject() { return null; }

        public Core.IRibbonExtensibility GetRibbonExtensibility() { return CreateRibbonExtensibilityObject() as Core.IRibbonExtensibility; }
        public void OnStartup() { if (Startup != null) Startup(this, EventArgs.Empty); }
        public void OnShutdown() { if (Shutdown != null) Shutdown(this, EventArgs.Empty); }
    }
}
