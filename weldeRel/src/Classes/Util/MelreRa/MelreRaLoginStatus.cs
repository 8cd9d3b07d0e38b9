namespace weldeRel.Classes.Util.MelreRa {
  /// <summary>
  /// A value type, so default(MelreRaLoginStatus) means an unsuccessful login with a null
  /// message.
  /// </summary>
  public struct MelreRaLoginStatus {
      public MelreRaLoginStatus(bool isLoginSuccessful, string statusMessage = null) {
        this.isLoginSuccessful = isLoginSuccessful;
        this.StatusMessage = statusMessage;
      }
      public bool isLoginSuccessful { get; private set; }
      public string StatusMessage { get; private set; }
  }
}
