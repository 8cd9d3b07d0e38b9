namespace ZonalOCR.Constants
{
    /// <summary>
    /// The different pages of Zonal OCR you can view from the overlay window (only in Full Mode).
    /// </summary>
    public enum MainWindowViewType
    {
        /// <summary>
        /// Page shown in the main window.
        /// </summary>
        FormsOcr,
        Templates,
        Settings
    }
}
