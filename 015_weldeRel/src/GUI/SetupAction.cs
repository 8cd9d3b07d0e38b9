namespace weldeRel.GUI
{
    /// <summary>
    /// Sign-up choices in the wizard; None means no choice was made.
    /// </summary>
    public enum SetupAction
    {
        None,
        Signup,
        OAuth,
        LearnMore
    }
}
