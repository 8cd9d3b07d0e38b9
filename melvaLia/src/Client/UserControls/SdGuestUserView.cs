/*
 * Holds one guest user's login id, login, full name, company and phone number as settable
 * properties with no logic of their own.
 */
using System.Windows;
using System.Windows.Controls;

namespace melvaLia.GUI.Client.UserControls
{
    public class SdGuestUserView
    {
        public int LoginId { get; set; }
        public string Login { get; set; }
        public string FullName { get; set; }
        public string CompanyName { get; set; }
        public string PhoneNumber { get; set; }
        public SdGuestUserView()
        {

        }
    }

}
