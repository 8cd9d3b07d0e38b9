namespace ZonalOCR.Constants
{
    /// <summary>
    /// The different options to open Zonal OCR in.
    /// </summary>
    public enum MainWindowMode
    {
        /// <summary>
        /// The app will open with the overlay window active.
        /// </summary>
        Silent,
        /// <summary>
        /// The app will be opened in Full Mode, skipping the overlay window.
        /// </summary>
        Full
    }
}
