/*
 * Defines one wizard step that gates navigation, reports status, signals work progress and can be
 * cancelled.
 */
using System;
namespace weldeRel.Classes {
    public interface IWizardPage {
        bool CanGoNext();
        bool CanRevisit();
        WizardItemStatus GetStatus();
        string GetStatusText();
        bool IsWorking { get; set; }
        event Action WorkStarted;
        event Action<bool> WorkEnded;
        event Action NextTriggered;
        void Cancel();
    }

    /// <summary>
    /// Only three values exist: Complete and Completed are 2, and Pass is 0.
    /// </summary>
    public enum WizardItemStatus { None = 0, Alert = 1, Finished = 2, Complete = Finished, Completed = Finished, Pass = None }
}
