namespace Drarivan.FormDirectorSdk
{
    /// <summary>
    /// Options for the fdxBeginForm function's evalMode parameter.
    /// </summary>
    /// <remarks>
    /// This is ignored except in the evaluation form version. For an evaluation form, set this to
    /// <see cref="EvaluationMode.Automatic"/> to enable the evaluation form to shut itself down when the time
    /// limit of the underlying evaluation SDK is exceeded. Choose
    /// <see cref="EvaluationMode.Timeout"/> to disable this behavior.
    /// </remarks>    
    public enum EvaluationMode
    {
        /// <summary>
        /// Only the evaluation form version reads this; Automatic lets it shut itself down at the
        /// time limit, Timeout disables that.
        /// </summary>
        Automatic = 0,
        Timeout = 1
    }
}
