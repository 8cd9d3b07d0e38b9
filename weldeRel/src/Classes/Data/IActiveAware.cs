/*
 * Lets an object report and accept whether it is currently active.
 */
namespace weldeRel.Classes.Data {
    public interface IActiveAware {
        bool IsActive { get; set; }

    }
}
