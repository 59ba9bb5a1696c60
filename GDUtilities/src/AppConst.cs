using System;
using System.Configuration;

namespace GDUtilities
{
    /// <summary>
    /// Application constants shared by the GD utilities.
    /// </summary>
    public class AppConst
    {
        /// <summary>
        /// Shortest phone number ValidatePhoneNumberSyntax accepts: the 3 + 4 characters of the
        /// number itself, area and country codes being optional.
        /// </summary>
        public const int PHONE_NUMBER_LENGTH = 7;

        /// <summary>
        /// Connection string of the application database, from the "DBCONNSTRING" app setting.
        /// </summary>
        public static string DBCONNSTRING
        {
            get { return ConfigurationManager.AppSettings["DBCONNSTRING"]; }
        }

        /// <summary>
        /// The "no date" value: a year of 1801 marks a date that is unset or did not convert.
        /// </summary>
        public static DateTime CDT_INIT_DATETIME()
        {
            return new DateTime(1801, 1, 1);
        }
    }
}
