/*
 * Holds online status and login type; MainViewModel reads only IsOnline.
 */
using ZonalOCR.Constants;

namespace ZonalOCR.ViewModels
{
    public class RegistrationMediator
    {
        public bool IsOnline { get; set; }

        public OnlineLoginType OnlineLoginType { get; set; }
    }
}
