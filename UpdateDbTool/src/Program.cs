/*
 * Entry point: runs the database update and discards its boolean result.
 */
namespace UpdateDbTool
{
    public class Program
    {
        private static void Main(string[] args)
        {
            UpdateDbUtil.UpdateDb();
        }
    }
}
