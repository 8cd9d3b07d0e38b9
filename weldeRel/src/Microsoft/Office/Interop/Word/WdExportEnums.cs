// Stands in for the five export enums of the Word type library (Microsoft.Office.Interop.Word),
// which is not served here; only the members _Document.ExportAsFixedFormat names, with the
// type library's values.
namespace Microsoft.Office.Interop.Word
{
    public enum WdExportFormat { wdExportFormatPDF = 17, wdExportFormatXPS = 18 }
    public enum WdExportOptimizeFor { wdExportOptimizeForPrint = 0, wdExportOptimizeForOnScreen = 1 }
    public enum WdExportRange { wdExportAllDocument = 0, wdExportSelection = 1, wdExportCurrentPage = 2, wdExportFromTo = 3 }
    public enum WdExportItem { wdExportDocumentContent = 0, wdExportDocumentWithMarkup = 7 }
    public enum WdExportCreateBookmarks { wdExportCreateNoBookmarks = 0, wdExportCreateHeadingBookmarks = 1, wdExportCreateWordBookmarks = 2 }
}
