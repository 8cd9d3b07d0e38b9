/*
 * Shows a modal error dialog. A non-empty status code is put in front of the message, while an
 * empty one replaces the whole message with a fixed connection-failure text.
 */
using System;
using System.Windows.Forms;

namespace ExpressApiClient.Helpers
{
    public static class ErrorMessageHelper
    {
        public static void ShowErrorMessage(string message, string statusCode)
        {
            if (!String.IsNullOrEmpty(statusCode))
                message = $"Status Code: {statusCode}. Message: {message}";
            else
            {
                message = "Could not connect to the server";
            }
            MessageBox.Show(message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }
}
