/*
 * Holds static references, shared across the process, to the add-in instance, the application
 * factory and the ribbon collection. The add-in and factory slots can each be set only once: a
 * second assignment throws NotSupportedException. Ribbons is built lazily from the factory on
 * first read, so Factory must be set before Ribbons is read or any Ribbon1 is constructed.
 */
using Microsoft.Office.Tools;
using Microsoft.Office.Tools.Excel;
using System;
using System.Diagnostics;
using System.CodeDom.Compiler;

namespace ExcelAddIn1
{
    [DebuggerNonUserCode, GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "14.0.0.0")]
    internal sealed class Globals
    {
        private Globals()
        {
        }
        private static ThisAddIn _ThisAddIn;
        internal static ThisAddIn ThisAddIn
        {
            get
            {
                return Globals._ThisAddIn;
            }
            set
            {
                // The check is on the stored field, so assigning null leaves the slot open for a
                // later assignment.
                if (Globals._ThisAddIn == null)
                {
                    Globals._ThisAddIn = value;
                }
                else
                {
                    throw new NotSupportedException();
                }
            }
        }
        private static ApplicationFactory _factory;
        internal static ApplicationFactory Factory
        {
            get
            {
                return Globals._factory;
            }
            set
            {
                if (Globals._factory == null)
                {
                    Globals._factory = value;
                }
                else
                {
                    throw new NotSupportedException();
                }
            }
        }
        private static ThisRibbonCollection _ThisRibbonCollection;
        internal static ThisRibbonCollection Ribbons
        {
            get
            {
                if (Globals._ThisRibbonCollection == null)
                {
                    Globals._ThisRibbonCollection = new ThisRibbonCollection(Globals._factory.GetRibbonFactory());
                }
                return Globals._ThisRibbonCollection;
            }
        }
    }
}
