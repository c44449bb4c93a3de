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
        /// <summary>
        /// Set once at add-in startup; a second assignment throws NotSupportedException.
        /// </summary>
        internal static ThisAddIn ThisAddIn
        {
            get
            {
                return Globals._ThisAddIn;
            }
            set
            {
                bool flag = Globals._ThisAddIn == null;
                if (flag)
                {
                    Globals._ThisAddIn = value;
                }
                else
                {
                    NotSupportedException ex = new NotSupportedException();
                    throw ex;
                }
            }
        }
        private static ApplicationFactory _factory;
        /// <summary>
        /// Same write-once rule as ThisAddIn: the first assignment wins and later ones throw.
        /// </summary>
        internal static ApplicationFactory Factory
        {
            get
            {
                return Globals._factory;
            }
            set
            {
                bool flag = Globals._factory == null;
                if (flag)
                {
                    Globals._factory = value;
                }
                else
                {
                    NotSupportedException ex = new NotSupportedException();
                    throw ex;
                }
            }
        }
        private static ThisRibbonCollection _ThisRibbonCollection;
        /// <summary>
        /// Created lazily on first access, which requires Factory to have been set already or the
        /// call throws.
        /// </summary>
        internal static ThisRibbonCollection Ribbons
        {
            get
            {
                bool flag = Globals._ThisRibbonCollection == null;
                if (flag)
                {
                    Globals._ThisRibbonCollection = new ThisRibbonCollection(Globals._factory.GetRibbonFactory());
                }
                return Globals._ThisRibbonCollection;
            }
        }
    }
}
