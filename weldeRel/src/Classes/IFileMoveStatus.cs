/*
 * Receives file move status updates and expands or collapses the move bar.
 */
namespace weldeRel.Classes {
    public interface IFileMoveStatus {
        void UpdateFileStatus(UpdateFileStatusArgs args);
        void SetFileMoveBarExpanded(bool expanded);
    }
}
