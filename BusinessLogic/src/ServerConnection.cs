/*
 * Holds server login, address, port and application settings in static properties shared across
 * the whole process.
 */
namespace BusinessLogic
{
    public static class ServerConnection
    {
        public static string Username { get; set; }
        public static string Password { get; set; }
        public static string Address { get; set; }
        public static int Port { get; set; }
        public static string ApplicationId { get; set; }
    }
}
