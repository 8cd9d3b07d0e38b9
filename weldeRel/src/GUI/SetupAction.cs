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
        LearnMore,
        // appended: the other steps the sign-up dialogs report
        LogIn,
        Cancel,
        Demo,
        SetupAccountOpened,
        PrivilegesGranted,
        // other names the callers use for the same choices
        SignUp = Signup,
        OAuthSignUp = OAuth,
        Login = LogIn
    }
}
