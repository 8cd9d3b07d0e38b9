namespace aldenoShareFileApi.Classes
{
    /// <summary>
    /// The ShareFile settings of a send or request made through the server; the server call takes
    /// the values one by one, so the callers only create it.
    /// </summary>
    public class ShareFileDataModel
    {
    }
}
