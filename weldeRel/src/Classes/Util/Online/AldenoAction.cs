/*
 * A three-way change marker: None is 0, Add is 1 and Remove is 2.
 */
namespace weldeRel.Classes.Util.Online {
    public enum AldenoAction { None = 0, Add = 1, Remove = 2 }
}
