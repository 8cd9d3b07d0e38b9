using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

namespace weldeRel.Util
{
    /// <summary>
    /// Turns Word, Excel and PowerPoint files into XPS documents for the previewer, through the
    /// Office application installed on the machine (COM automation).
    /// </summary>
    public static class OfficeToXps
    {
        private enum OfficeApp { Word, Excel, PowerPoint }

        private static readonly Dictionary<string, OfficeApp> Extensions = new Dictionary<string, OfficeApp>(StringComparer.OrdinalIgnoreCase)
        {
            { ".doc", OfficeApp.Word }, { ".docx", OfficeApp.Word }, { ".docm", OfficeApp.Word }, { ".rtf", OfficeApp.Word },
            { ".xls", OfficeApp.Excel }, { ".xlsx", OfficeApp.Excel }, { ".xlsm", OfficeApp.Excel }, { ".csv", OfficeApp.Excel },
            { ".ppt", OfficeApp.PowerPoint }, { ".pptx", OfficeApp.PowerPoint }, { ".pptm", OfficeApp.PowerPoint }
        };

        public static bool IsConvertableExtension(string extension)
        {
            return !string.IsNullOrEmpty(extension) && Extensions.ContainsKey(extension);
        }

        public static bool IsConvertableFilePath(string filePath)
        {
            return !string.IsNullOrEmpty(filePath) && IsConvertableExtension(Path.GetExtension(filePath));
        }

        /// <summary>
        /// Converts filePath into xpsFilePath (by default the file's path with the .xps
        /// extension; it is set to the path written).
        /// </summary>
        public static OfficeToXpsConversionResult ConvertToXps(string filePath, ref string xpsFilePath)
        {
            if (string.IsNullOrEmpty(filePath) || !File.Exists(filePath))
                return new OfficeToXpsConversionResult(ConversionResult.InvalidFilePath);
            OfficeApp app;
            if (!Extensions.TryGetValue(Path.GetExtension(filePath), out app))
                return new OfficeToXpsConversionResult(ConversionResult.InvalidFileExtension);
            if (string.IsNullOrEmpty(xpsFilePath))
                xpsFilePath = Path.ChangeExtension(filePath, ".xps");

            Type appType = Type.GetTypeFromProgID(app + ".Application");
            if (appType == null)
                return new OfficeToXpsConversionResult(ConversionResult.ErrorUnableToInitializeOfficeApp, app.ToString(), null);

            dynamic office = null;
            try
            {
                office = Activator.CreateInstance(appType);
            }
            catch (Exception e)
            {
                return new OfficeToXpsConversionResult(ConversionResult.ErrorUnableToInitializeOfficeApp, app.ToString(), e);
            }

            try
            {
                switch (app)
                {
                    case OfficeApp.Word:
                        return ConvertWord(office, filePath, xpsFilePath);
                    case OfficeApp.Excel:
                        return ConvertExcel(office, filePath, xpsFilePath);
                    default:
                        return ConvertPowerPoint(office, filePath, xpsFilePath);
                }
            }
            catch (COMException e)
            {
                return new OfficeToXpsConversionResult(ConversionResult.ErrorUnableToAccessOfficeInterop, app.ToString(), e);
            }
            catch (Exception e)
            {
                return new OfficeToXpsConversionResult(ConversionResult.UnexpectedError, app.ToString(), e);
            }
            finally
            {
                try
                {
                    office.Quit();
                }
                catch (Exception)
                {
                }
                Marshal.FinalReleaseComObject(office);
            }
        }

        private static OfficeToXpsConversionResult ConvertWord(dynamic word, string filePath, string xpsFilePath)
        {
            word.Visible = false;
            word.DisplayAlerts = 0;
            dynamic document;
            try
            {
                // A wrong password ("x") makes Word fail instead of asking for one.
                document = word.Documents.Open(filePath, false, true, false, "x");
            }
            catch (COMException e)
            {
                return OpenFailure(e, "Word");
            }
            var doc = (Microsoft.Office.Interop.Word._Document)document;
            try
            {
                object fixedFormatExtClassPtr = Type.Missing;
                doc.ExportAsFixedFormat(xpsFilePath, Microsoft.Office.Interop.Word.WdExportFormat.wdExportFormatXPS, false,
                    Microsoft.Office.Interop.Word.WdExportOptimizeFor.wdExportOptimizeForOnScreen,
                    Microsoft.Office.Interop.Word.WdExportRange.wdExportAllDocument, 0, 0,
                    Microsoft.Office.Interop.Word.WdExportItem.wdExportDocumentContent, true, true,
                    Microsoft.Office.Interop.Word.WdExportCreateBookmarks.wdExportCreateNoBookmarks, true, true, false, ref fixedFormatExtClassPtr);
            }
            catch (COMException e)
            {
                return new OfficeToXpsConversionResult(ConversionResult.ErrorUnableToExportToXps, "Word", e);
            }
            finally
            {
                object saveChanges = false;
                object missing = Type.Missing;
                doc.Close(ref saveChanges, ref missing, ref missing);
            }
            return new OfficeToXpsConversionResult(ConversionResult.OK);
        }

        private static OfficeToXpsConversionResult ConvertExcel(dynamic excel, string filePath, string xpsFilePath)
        {
            excel.Visible = false;
            excel.DisplayAlerts = false;
            dynamic workbook;
            try
            {
                workbook = excel.Workbooks.Open(filePath, 0, true, Type.Missing, "x");
            }
            catch (COMException e)
            {
                return OpenFailure(e, "Excel");
            }
            try
            {
                // 1 = xlTypeXPS
                workbook.ExportAsFixedFormat(1, xpsFilePath);
            }
            catch (COMException e)
            {
                return new OfficeToXpsConversionResult(ConversionResult.ErrorUnableToExportToXps, "Excel", e);
            }
            finally
            {
                workbook.Close(false);
            }
            return new OfficeToXpsConversionResult(ConversionResult.OK);
        }

        private static OfficeToXpsConversionResult ConvertPowerPoint(dynamic powerPoint, string filePath, string xpsFilePath)
        {
            dynamic presentation;
            try
            {
                // ReadOnly = msoTrue (-1), Untitled = msoFalse (0), WithWindow = msoFalse (0)
                presentation = powerPoint.Presentations.Open(filePath + "::x", -1, 0, 0);
            }
            catch (COMException e)
            {
                return OpenFailure(e, "PowerPoint");
            }
            try
            {
                // 33 = ppSaveAsXPS
                presentation.SaveAs(xpsFilePath, 33);
            }
            catch (COMException e)
            {
                return new OfficeToXpsConversionResult(ConversionResult.ErrorUnableToExportToXps, "PowerPoint", e);
            }
            finally
            {
                presentation.Close();
            }
            return new OfficeToXpsConversionResult(ConversionResult.OK);
        }

        /// <summary>
        /// Office reports a wrong password as a failure to open; the message names it.
        /// </summary>
        private static OfficeToXpsConversionResult OpenFailure(COMException e, string app)
        {
            if (e.Message.IndexOf("password", StringComparison.OrdinalIgnoreCase) >= 0)
                return new OfficeToXpsConversionResult(ConversionResult.PasswordProtected, app, e);
            return new OfficeToXpsConversionResult(ConversionResult.ErrorUnableToOpenOfficeFile, app, e);
        }
    }
}
