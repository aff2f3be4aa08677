/*
 * Reads the installed version, the update URL and two flags from the command-line arguments, or
 * from uu.ini, or from uu.xml in the working directory, and opens UpdaterForm with them. The files
 * are searched only when no arguments are given, and uu.ini takes precedence over uu.xml. If
 * neither file exists, a message is shown and the program exits without opening a form. The
 * shortcut flag can be set only from the arguments.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.IO;
using System.Xml;

namespace UniversalUpdater
{
    static class Program
    {
        /// <summary>
        /// Głowny punkt wejścia do programu.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            Version installedVersion = null;
            string updateUrl = null;
            bool shortcut = false;
            bool xml = false;

            if (args.Length > 0)
            {
                // The first argument must parse as a Version, such as "1.2.0". Contains compares
                // whole values across all arguments, so any argument equal to "s" or "xml" sets
                // the matching flag.
                installedVersion = new Version(args[0]);
                updateUrl = args[1];
                shortcut = args.Contains("s");
                xml = args.Contains("xml");
            }
            else
            {
                if (File.Exists("uu.ini"))
                {
                    using (StreamReader sr = new StreamReader("uu.ini"))
                    {
                        // Line one holds the version and line two the URL. An optional third line
                        // equal to "xml", in any letter case, selects the XML descriptor. The
                        // EndOfStream check leaves xml false when there is no third line.
                        installedVersion = new Version(sr.ReadLine());
                        updateUrl = sr.ReadLine();
                        xml = !sr.EndOfStream && sr.ReadLine().ToLower() == "xml";
                    }
                }
                else if (File.Exists("uu.xml"))
                {
                    XmlReaderSettings settings = new XmlReaderSettings();
                    settings.IgnoreWhitespace = true;
                    settings.IgnoreComments = true;
                    settings.ProhibitDtd = false;
                    settings.XmlResolver = null;
                    // Holds the name of the last element seen, so that a text node is matched to
                    // its enclosing element. For example, <AppUpdateUrl>u</AppUpdateUrl> sets
                    // updateUrl to "u". Unknown elements are ignored, and a repeated element
                    // overwrites the earlier value.
                    string currEl = "";
                    using (XmlReader reader = XmlReader.Create("uu.xml", settings))
                    {
                        while (reader.Read())
                        {
                            switch (reader.NodeType)
                            {
                                case XmlNodeType.Element:
                                    currEl = reader.Name;
                                    break;
                                case XmlNodeType.Text:
                                    if (currEl == "InstalledVersion")
                                    {
                                        installedVersion = new Version(reader.Value);
                                    }
                                    if (currEl == "AppUpdateUrl")
                                    {
                                        updateUrl = reader.Value;
                                    }
                                    if (currEl == "IsXML")
                                    {
                                        // bool.Parse accepts "true" or "false" in any letter case
                                        // and throws on anything else.
                                        xml = bool.Parse(reader.Value);
                                    }
                                    break;
                            }
                        }
                    }
                }
                else
                {
                    MessageBox.Show("Params neither uu.ini/xml file NOT found!");
                    return;
                }
            }

            // Values that uu.xml does not supply stay null or false here.
            Application.Run(new UpdaterForm(installedVersion, updateUrl, shortcut, xml));
        }

    }
}
