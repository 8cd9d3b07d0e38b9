/*
 * Carries one Save flag; the parameterless constructor leaves it false.
 */
using ZonalOCR.Models;

namespace ZonalOCR.Messaging
{
    public class StepByStep
    {
        public StepByStep()
        {
        }

        public StepByStep(bool save)
        {
            this.Save = save;
        }

        public bool Save { get; set; }
    }
}
