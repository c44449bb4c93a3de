/*
 * Keeps one login token in static state shared by the whole add-in. A successful login dialog
 * replaces the token, and checkLog reports whether a token exists and has not yet expired.
 */
using System;
using System.Windows.Forms;

namespace ExcelAddIn1
{
    public static class LoginService
    {
        private static TokenDTO _token;
        public static TokenDTO token { get { return _token; } }

        public static bool doLogin()
        {
            var login = new loginForm();
            if (login.ShowDialog() == DialogResult.OK)
            {
                _token = login.token;
                return true;
            }

            return false;
        }

        internal static bool checkLog()
        {
            if (_token == null)
                return false;

            // expires is parsed with the current culture, and text it cannot parse throws instead
            // of returning false.
            return DateTime.Parse(token.expires) > DateTime.Now;
        }

        private static void logOut()
        {
            _token = null;
        }

        public static void changeUser()
        {
            // Clearing the token first means that cancelling the dialog leaves no user logged in.
            logOut();
            doLogin();
        }
    }
}
