/*
 * Checks the ribbon XML and its callbacks by calling Connect directly, inside an OfficeSession
 * used only for its registry settings. For each ribbon id the XML must use the 2006/01 customUI
 * namespace, each callback attribute must name a public Connect method with Office's parameter and
 * return types, and each image attribute must load. Further tests cover the default language and
 * the text of the info button.
 */
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Xml;
using Xunit;

namespace PyramidCRMConnect.Tests
{
    public class RibbonTests
    {
        /// <summary>
        /// Outlook contact forms are left out of this list on purpose, because they are checked
        /// separately to get an empty string.
        /// </summary>
        static readonly string[] RibbonIds = { "Microsoft.Outlook.Mail.Compose", "Microsoft.Outlook.Mail.Read",
            "Microsoft.Outlook.Appointment", "Microsoft.Outlook.Task", "Microsoft.Word.Document", "Microsoft.Excel.Workbook" };

        // Office:s signaturer för de callbacks som ribbonarna använder.
        static readonly (string attribute, System.Type[] parameters, System.Type result)[] Callbacks = {
            ("onLoad", new[] { typeof(Office.IRibbonUI) }, typeof(void)),
            ("loadImage", new[] { typeof(string) }, typeof(object)),
            ("onAction", new[] { typeof(Office.IRibbonControl) }, typeof(void)),
            ("getText", new[] { typeof(Office.IRibbonControl) }, typeof(string)),
            ("onChange", new[] { typeof(Office.IRibbonControl), typeof(string) }, typeof(void)),
            ("getItemCount", new[] { typeof(Office.IRibbonControl) }, typeof(int)),
            ("getItemLabel", new[] { typeof(Office.IRibbonControl), typeof(int) }, typeof(string)) };

        /// <summary>
        /// Runs once per language, so both the Swedish and the English XML are checked.
        /// </summary>
        [Theory]
        [InlineData("sv")]
        [InlineData("en")]
        public void RibbonsAreCustomUIWhoseCallbacksConnectHas(string language)
        {
            using (new OfficeSession("Language=" + language))
            {
                var connect = new Connect();
                // A ribbon id outside the handled ones gives an empty string, not XML.
                Assert.Equal("", connect.GetCustomUI("Microsoft.Outlook.Contact"));
                foreach (string ribbonId in RibbonIds)
                {
                    var xml = new XmlDocument();
                    xml.LoadXml(connect.GetCustomUI(ribbonId));
                    Assert.Equal("http://schemas.microsoft.com/office/2006/01/customui", xml.DocumentElement.NamespaceURI);
                    // "//@*" selects every attribute in the document, at any depth.
                    foreach (XmlAttribute attribute in xml.SelectNodes("//@*").Cast<XmlAttribute>())
                    {
                        var callback = Callbacks.FirstOrDefault(c => c.attribute == attribute.Name);
                        // Attributes with no callback entry, such as id or label, give the default
                        // tuple, whose attribute is null, and are skipped.
                        if (callback.attribute == null) continue;
                        // A gallery's onAction takes the selected item's id and index as extra
                        // string and int parameters.
                        bool gallery = attribute.Name == "onAction" && attribute.OwnerElement.LocalName == "gallery";
                        // GetMethod without binding flags finds only public methods, so a
                        // non-public callback fails the check.
                        MethodInfo method = typeof(Connect).GetMethod(attribute.Value,
                            gallery ? new[] { typeof(Office.IRibbonControl), typeof(string), typeof(int) } : callback.parameters);
                        Assert.True(method != null && method.ReturnType == callback.result, ribbonId + ": " + attribute.Value);
                    }
                    foreach (XmlAttribute image in xml.SelectNodes("//@image").Cast<XmlAttribute>())
                        Assert.NotNull(connect.LoadImage(image.Value));
                }
                Assert.Contains(language == "sv" ? "Kopiera till Pyramid" : "Copy to Pyramid", connect.GetCustomUI("Microsoft.Outlook.Task"));
            }
        }

        [Fact]
        public void LanguageDefaultsToSwedishOnlyOnSwedishSystems()
        {
            // The UI culture is saved here and restored in finally because later tests run on the
            // same thread.
            CultureInfo culture = Thread.CurrentThread.CurrentUICulture;
            using (new OfficeSession())
            {
                // With Language removed, only the UI culture decides: sv-SE gives Swedish and
                // de-DE gives English.
                Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\Fenbezo\PyramidCRMConnect", true).DeleteValue("Language");
                try
                {
                    Thread.CurrentThread.CurrentUICulture = new CultureInfo("sv-SE");
                    Assert.Contains("Infoga standardfält", new Connect().GetCustomUI("Microsoft.Word.Document"));
                    Thread.CurrentThread.CurrentUICulture = new CultureInfo("de-DE");
                    Assert.Contains("Insert standard fields", new Connect().GetCustomUI("Microsoft.Word.Document"));
                }
                finally
                {
                    Thread.CurrentThread.CurrentUICulture = culture;
                }
            }
        }

        [Fact]
        public void InfoButtonShowsProductVersionCompanyAndPyramidFolder()
        {
            using (var s = new OfficeSession())
            {
                s.Start("outlook").Do("task Ring kund", "open", "press InfoLauncher");
                string text = Assert.Single(s.Dialogs);
                // The text starts with the version, the company and the Pyramid folder, and ends
                // with the add-in's dll name.
                Assert.StartsWith("Version 1.0.0.0\nFenbezo\n" + s.PyramidFolder + "\n", text);
                Assert.EndsWith("PyramidCRMConnect.dll", text);
            }
        }
    }
}
