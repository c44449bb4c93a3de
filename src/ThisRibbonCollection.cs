/*
 * Gives typed access to this add-in's ribbons; the Ribbon1 property looks up the Ribbon1 instance
 * through the base collection each time it is read.
 */
using Microsoft.Office.Tools.Ribbon;
using System.CodeDom.Compiler;
using System.Diagnostics;

namespace ExcelAddIn1
{
    [DebuggerNonUserCode, GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "14.0.0.0")]
    internal sealed class ThisRibbonCollection : RibbonCollectionBase
    {
        internal Ribbon1 Ribbon1
        {
            get
            {
                return base.GetRibbon<Ribbon1>();
            }
        }

        internal ThisRibbonCollection(RibbonFactory factory) : base(factory)
        {
        }
    }
}
