namespace weldeRel.GUI.CommonUserControls
{
    /// <summary>
    /// What the main window asks of a cabinet/folder browser after cabinets or their melrera
    /// links change: reload the drawers that have melrera folders, or one cabinet.
    /// </summary>
    public interface UCFolderBrowserReadOnly
    {
        void RefreshAllDrawersWithMelreRaFolders();

        void RefreshCabinet(long cabID);
    }
}
