namespace BrareMex.Client.OutlookAddin {
    /// <summary>
    ///   Provides references to the globally accessable Ribbon
    ///   and ThisForm instances in this project.
    /// </summary>
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "15.0.0.0")]
    internal sealed partial class Globals
    {
        private Globals()
        {
        }
        
        internal static global::BrareMex.Client.OutlookAddin.OMClientAddin OMClientAddin
        {
            get
            {
                return _OMClientAddin;
            }
            set
            {
                if ((_OMClientAddin == null))
                {
                    _OMClientAddin = value;
                }
                else
                {
                    throw new System.NotSupportedException();
                }
            }
        }
        
        private static Microsoft.Office.Tools.Outlook.Factory _factory;

        internal static Microsoft.Office.Tools.Outlook.Factory Factory
        {
            get
            {
                return _factory;
            }
            set
            {
                if ((_factory == null))
                {
                    _factory = value;
                }
                else
                {
                    throw new System.NotSupportedException();
                }
            }
        }
        
        internal static ThisRibbonCollection Ribbons
        {
            get
            {
                if ((_ThisRibbonCollection == null))
                {
                    _ThisRibbonCollection = new ThisRibbonCollection(_factory.GetRibbonFactory());
                }
                return _ThisRibbonCollection;
            }
        }
        
        internal static global::BrareMex.Client.OutlookAddin.ThisFormRegionCollection FormRegions
        {
            get
            {
                if ((_ThisFormRegionCollection == null))
                {
                    _ThisFormRegionCollection = new global::BrareMex.Client.OutlookAddin.ThisFormRegionCollection(OMClientAddin.GetFormRegions());
                }
                return _ThisFormRegionCollection;
            }
        }
    }
}
