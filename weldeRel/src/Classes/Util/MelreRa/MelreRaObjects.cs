/*
 * Declares an empty MelreRaObjects class with no members.
 */
using weldeRel.Commands;
using weldeRel.Data;

namespace weldeRel.Classes.Util.MelreRa
{
    public class MelreRaObjects
    {
    }
}
