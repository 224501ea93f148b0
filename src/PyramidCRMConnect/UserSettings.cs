/*
 * Reads and writes the add-in's per-user options as values under one key in HKEY_CURRENT_USER.
 * Each flag is stored as the text of a bool and read back leniently, so a missing key, a missing
 * value or text that does not parse reads as false. Language falls back to Swedish or English,
 * chosen from the current UI culture, when nothing is stored.
 */
using System;
using System.Windows.Forms;
using PyramidCRMConnect.Properties;
using Microsoft.Win32;
using System.Threading;

namespace PyramidCRMConnect
{
    internal class UserSettings
    {
        private static string registryKey = "HKEY_CURRENT_USER\\Software\\Fenbezo\\PyramidCRMConnect";

        public UserSettings()
        {
        }

        public bool AutoLogin
        {
            get
            {
                // Registry.GetValue returns null when the key is missing and the "" default when
                // only the value is missing, and both become an empty string here. bool.TryParse
                // ignores case, so "True" and "true" give true, while "" or "yes" give false.
                string valueStr = Convert.ToString(Microsoft.Win32.Registry.GetValue(registryKey, "AutoLogin", ""));
                bool value;
                return (bool.TryParse(valueStr, out value)) ? value : false;
            }
            set
            {
                // Stored as "True" or "False". SetValue creates the key if it does not exist yet.
                Microsoft.Win32.Registry.SetValue(registryKey, "AutoLogin", value.ToString());
            }
        }

        public bool RememberPassword
        {
            get
            {
                string valueStr = Convert.ToString(Microsoft.Win32.Registry.GetValue(registryKey, "RememberPassword", ""));
                bool value;
                return (bool.TryParse(valueStr, out value)) ? value : false;
            }
            set
            {
                Microsoft.Win32.Registry.SetValue(registryKey, "RememberPassword", value.ToString());
            }
        }

        public bool HideLogin
        {
            get
            {
                string valueStr = Convert.ToString(Microsoft.Win32.Registry.GetValue(registryKey, "HideLogin", ""));
                bool value;
                return (bool.TryParse(valueStr, out value)) ? value : false;
            }
            set
            {
                Microsoft.Win32.Registry.SetValue(registryKey, "HideLogin", value.ToString());
            }
        }

        public bool ShowMenuInstead
        {
            get
            {
                string valueStr = Convert.ToString(Microsoft.Win32.Registry.GetValue(registryKey, "ShowMenuInstead", ""));
                bool value;
                return (bool.TryParse(valueStr, out value)) ? value : false;
            }
            set
            {
                Microsoft.Win32.Registry.SetValue(registryKey, "ShowMenuInstead", value.ToString());
            }
        }

        /// <summary>
        /// Språk. Default är det aktuella systemspråket. Om det inte finns resurser för det, blir det engelska.
        /// </summary>
        public string Language
        {
            get
            {
                string defaultLanguage = Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName;
                // Any UI language other than Swedish defaults to English, so a German culture
                // gives "en".
                string defaultValue = (defaultLanguage == "sv") ? "sv" : "en";

                string language = (string)Microsoft.Win32.Registry.GetValue(registryKey, "Language", defaultValue);

                // GetValue returns null instead of the default when the key itself is missing, so
                // the default is applied again here. A stored value is returned as it is, without
                // checking it against "sv" or "en".
                return (language != null) ? language : defaultValue;
            }
            set
            {
                Microsoft.Win32.Registry.SetValue(registryKey, "Language", value);
            }
        }
    }
}
