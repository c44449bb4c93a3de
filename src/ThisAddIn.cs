using Microsoft.Office.Tools.Excel;

namespace ExcelAddIn1
{
    /// <summary>
    /// The add-in's start: the host makes it once with its factory and its Excel Application.
    /// </summary>
    public sealed partial class ThisAddIn
    {
        internal Microsoft.Office.Interop.Excel.Application Application;

        public ThisAddIn(ApplicationFactory factory, Microsoft.Office.Interop.Excel.Application application)
        {
            Globals.Factory = factory;
            this.Application = application;
            Globals.ThisAddIn = this;
        }
    }
}
