/*
 * Checks that each executable's WPF resources contain the compiled page that App.xaml's StartupUri
 * names. StartPage finds App.xaml relative to this source file through CallerFilePath and turns
 * the URI into the resource key it should have. ResourceNames loads the built executable from the
 * test output folder and lists the keys in its "<exe>.g.resources" stream.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Xml.Linq;
using Xunit;

namespace EvbeVio.Tests
{
    public class StartTests
    {
        /// <summary>
        /// WPF resolves App's StartupUri from the application's root: the exe's resources must hold that page there.
        /// </summary>
        [Fact]
        public void ExeHoldsStartPageWhereStartupUriLooks()
        {
            Assert.Contains(StartPage("005_EvbeVio"), ResourceNames("EvbeVio.exe"));
            Assert.Contains(StartPage("006_SuperSetup"), ResourceNames("SuperSetup.exe"));
        }

        static string StartPage(string folder, [CallerFilePath] string here = "")
        {
            // Two folders up from this source file, then into the app's src folder.
            string app = Path.Combine(Path.GetDirectoryName(here), "..", "..", folder, "src", "App.xaml");
            string uri = XDocument.Load(app).Root.Attribute("StartupUri").Value;
            // "MainWindow.xaml" becomes "mainwindow.baml". WPF stores compiled pages under
            // lower-case .baml keys.
            return Path.ChangeExtension(uri, ".baml").ToLowerInvariant();
        }

        static List<string> ResourceNames(string exe)
        {
            Assembly assembly = Assembly.LoadFrom(Path.Combine(Path.GetDirectoryName(typeof(StartTests).Assembly.Location), exe));
            var names = new List<string>();
            // WPF builds put the compiled pages in the resource stream named after the executable
            // with ".g.resources".
            using (var reader = new ResourceReader(assembly.GetManifestResourceStream(Path.ChangeExtension(exe, ".g.resources"))))
            {
                IDictionaryEnumerator entry = reader.GetEnumerator();
                while (entry.MoveNext())
                    names.Add((string)entry.Key);
            }
            return names;
        }
    }
}
