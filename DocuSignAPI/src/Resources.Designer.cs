namespace DocuSignAPI
{
    /// <summary>
    /// Strongly typed access to Resources.resx: the DocuSign integrator key and API base path.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal Resources()
        {
        }

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    resourceMan = new global::System.Resources.ResourceManager("DocuSignAPI.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        internal static string DocusignApiUrl
        {
            get { return ResourceManager.GetString("DocusignApiUrl", resourceCulture); }
        }

        internal static string DocusignKey
        {
            get { return ResourceManager.GetString("DocusignKey", resourceCulture); }
        }
    }
}
