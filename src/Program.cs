/*
 * Starts the tool by reading Configuration.xml into a DataSet and turning its tables into arrays
 * of validators, extractors, webtest plug-ins and request plug-ins, plus a Config with think time,
 * timeout and test path. Main stores these in static fields and then either opens frmMain with
 * them or, when command-line arguments are given, runs StartConsole instead. StartConsole parses
 * switches and file names, expanding wildcards through processPattern. It hands the first
 * configured item of each kind to the Parser instance and applies the chosen edits to each file
 * through Utils in a fixed order. Configuration must be loaded before either mode runs, since both
 * read the fields it fills.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Data;
using WebTestUtils.DA;
namespace WebTestUtils
{
    // Loads configuration in XML and starts program
    static class Program
    {
        /// <summary>
        /// Static copies of what GetConfiguration loads; StartConsole reads them directly and uses
        /// only element 0 of each array, so Main must fill them first.
        /// </summary>
        private static Validator[] Validators;
        private static Extractor[] Extractors;
        private static WebTestPlugIn[] WebTestPlugins;
        private static RequestPlugIn[] RequestPlugins;
        private static Config Configuration;

        /// <summary>
        /// Windows Forms needs a single-threaded apartment on the UI thread for dialogs such as the
        /// message boxes and the main form.
        /// </summary>
        [STAThread]
        private static void Main(string[] args)
        {
            // GUI 
            if (GetConfiguration(out Validators, out Extractors, out WebTestPlugins, out RequestPlugins, out Configuration))
            {
                // arguments: command line instead of the window
                if (args.Length > 0)
                {
                    // Any argument at all switches to console mode, and the return keeps the
                    // window from opening afterwards.
                    StartConsole(args);
                    return;
                }
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                Application.Run(new frmMain(Validators, Extractors, WebTestPlugins, RequestPlugins, Configuration));
            }
        }

        /// <summary>
        /// Returns false when the file could not be read and the user chose Cancel, or when
        /// building Config threw. C# requires every out parameter to be assigned on every return
        /// path, which is why the failure branch fills empty arrays and a default Config before
        /// returning.
        /// </summary>
        private static bool GetConfiguration(out Validator[] validators, out Extractor[] extractors, out WebTestPlugIn[] webtestplugins, out RequestPlugIn[] requestplugins, out Config configuration)
        {
            DataSet configuration_xml = new DataSet();
            while (true)
            {
                try
                {
                    // InferSchema builds one table per repeated XML element name, so the element
                    // names in the file become the table names looked up below.
                    configuration_xml.ReadXml("Configuration.xml", XmlReadMode.InferSchema);
                }
                catch (Exception e)
                {
                    // Retry restarts the loop and reads the file again; only Cancel falls through
                    // to the empty-result path.
                    if (MessageBox.Show(e.Message, "Configuration file error", MessageBoxButtons.RetryCancel, MessageBoxIcon.Error) == DialogResult.Retry) continue;
                    
                    // nemá smysl program zde zastavovat - itak by nemel co delat, ale prozatim jako filosofie vydavat aspon prazdne pole
                    validators = new Validator[0];
                    extractors = new Extractor[0];
                    requestplugins = new RequestPlugIn[0];
                    webtestplugins = new WebTestPlugIn[0];
                    configuration = new Config("1","0","");
                    Application.Exit();
                    return false;
                }
                // Reached only after a successful read, leaving the retry loop.
                break;
            }
            // One index shared by all four tables; it is reset to 0 after each table so the next
            // array fills from its start.
            int counter = 0;
            // A missing table yields an empty array instead of null, so callers can test Length
            // safely.
            if (configuration_xml.Tables["Validator"] != null)
            {
                validators = new Validator[configuration_xml.Tables["Validator"].Rows.Count];
                foreach (DataRow v in configuration_xml.Tables["Validator"].Rows)
                {
                    // Each row supplies the Name, Sign and Code columns; Sign becomes the object's
                    // Signature.
                    validators[counter] = new Validator(v["Name"].ToString(), v["Sign"].ToString(), v["Code"].ToString());
                    counter++;
                }
                counter = 0;
            }
            else
            {
                validators = new Validator[0];
            }

            if (configuration_xml.Tables["Extractor"] != null)
            {
                extractors = new Extractor[configuration_xml.Tables["Extractor"].Rows.Count];
                foreach (DataRow v in configuration_xml.Tables["Extractor"].Rows)
                {
                    extractors[counter] = new Extractor(v["Name"].ToString(), v["Sign"].ToString(), v["Code"].ToString());
                    counter++;
                }
                counter = 0;
            }
            else
            {
                extractors = new Extractor[0];
            }

            if (configuration_xml.Tables["WebTestPlugIn"] != null)
            {
                webtestplugins = new WebTestPlugIn[configuration_xml.Tables["WebTestPlugIn"].Rows.Count];
                foreach (DataRow v in configuration_xml.Tables["WebTestPlugIn"].Rows)
                {
                    // Plug-in rows supply only Name and Sign; no Code column is read for them.
                    webtestplugins[counter] = new WebTestPlugIn(v["Name"].ToString(), v["Sign"].ToString());
                    counter++;
                }
                counter = 0;
            }
            else
            {
                webtestplugins = new WebTestPlugIn[0];
            }

            if (configuration_xml.Tables["RequestPlugIn"] != null)
            {
                requestplugins = new RequestPlugIn[configuration_xml.Tables["RequestPlugIn"].Rows.Count];
                foreach (DataRow v in configuration_xml.Tables["RequestPlugIn"].Rows)
                {
                    requestplugins[counter] = new RequestPlugIn(v["Name"].ToString(), v["Sign"].ToString());
                    counter++;
                }
                counter = 0;
            }
            else
            {
                requestplugins = new RequestPlugIn[0];
            }

            #region Načítání konfigurace WebTestUtils

            // Fallbacks used when the configuration row does not override them: think time 1,
            // timeout 0, empty test path.
            string defaultThinkTime = "1";
            string defaultTimeOut = "0";
            string defaultPath = "";

            #region Načítání hodnoty ThinkTime z XML

            // All three settings come from the first row of the WebTestUtilsConfiguration table.
            if (configuration_xml.Tables["WebTestUtilsConfiguration"].Rows[0]["DefaultThinkTime"] != null)
            {
                defaultThinkTime = configuration_xml.Tables["WebTestUtilsConfiguration"].Rows[0]["DefaultThinkTime"].ToString();
            }

            #endregion

            #region Načítání hodnoty TimeOut z XML

            if (configuration_xml.Tables["WebTestUtilsConfiguration"].Rows[0]["DefaultTimeOut"] != null)
            {
                defaultTimeOut = configuration_xml.Tables["WebTestUtilsConfiguration"].Rows[0]["DefaultTimeOut"].ToString();
            }

            #endregion

            #region Načítání cesty pro volby File->Open->Webtest z XML

            if (configuration_xml.Tables["WebTestUtilsConfiguration"].Rows[0]["DefaultTestPath"] != null)
            {
                defaultPath = configuration_xml.Tables["WebTestUtilsConfiguration"].Rows[0]["DefaultTestPath"].ToString();
            }

            #endregion

            // Vlastni zpracovani XML konfigurace
            configuration = new Config("0", "0", "");
            // Assigning configuration before the try satisfies the out rule for the return in the
            // catch. Config itself turns a non-numeric think time into 1 and timeout into 0, e.g.
            // "abc" and "5" give 1 and 5.
            try
            {
                configuration = new Config(defaultThinkTime, defaultTimeOut, defaultPath);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "Error in configuration file", MessageBoxButtons.OK, MessageBoxIcon.Error);

                Application.Exit();
                return false;                
            }

            #endregion

            return true;
        }

        #region Zastaralé procedury pro práci s programem přes příkazový řádek

        /// <summary>
        /// Parses all arguments first, then processes each file with the steps that were selected.
        /// </summary>
        private static void StartConsole(string[] args)
        {
            if (args.Length == 0)
            {
                printHelp();
                return;
            }

            // Odchycovaci promennne
            bool replace = false;
            // -r is honoured only as the first argument; at index 0 the loop then skips it.
            if (args[0] == "-r") replace = true;
            string files = "";
            // -1 marks a numeric switch as not given, and each step runs only when its value
            // differs from -1.
            int timeToChange = -1;
            int timeoutToChange = -1;
            // it gates AddTitleValidator, ie gates AddErrorExtractor, rt gates RegisterTestPlugin,
            // iex gates RegisterRequestPlugin, rc gates ChangeURLCounter, and ti with tiset
            // chooses how ChangeURLCounter is called.
            bool it = false;
            bool ie = false;
            bool rt = false;
            bool ti = false;
            bool rc = false;
            bool iex = false;
            int tiset = -1;

            // Projdu vsechny argumenty
            for (int i = 0; i < args.Length; i++)
            {
                // gurantee requested lenght for processing comands
                args[i] = args[i].PadRight(3);

                // Vyhodonucovani argumentu
                if (i == 0 && replace)
                {
                    // Provadi se uz v cyklu - vynechevam
                }
                else if (args[i].Substring(0, 2) == "/?" || args[i].Substring(0, 2) == "/help" || args[i].Substring(0, 2) == "?" || args[i].Substring(0, 2) == "-?" || args[i].Substring(0, 2) == "-help")
                {
                    printHelp();
                    return; // nema smysl pracovat dal
                }
                else if (args[i].Substring(0, 3) == "-tt")          // Zmena Think Times
                {
                    // Only the first -tt counts: "-tt5 -tt9" leaves 5, because the value read from
                    // the text after the three-letter prefix is no longer -1.
                    if (timeToChange == -1)
                    {
                        // Povoleno pouze jednou
                        timeToChange = Convert.ToInt32(args[i].Substring(3));
                    }
                }
                else if (args[i].Substring(0, 3) == "-to")          // Zmena TimeOut
                {
                    if (timeoutToChange == -1)
                    {
                        // Povoleno pouze jednou
                        timeoutToChange = Convert.ToInt32(args[i].Substring(3));
                    }
                }
                else if (args[i] == "-itv")                         // Vlozeni Title Validation
                {
                    // Inserting title validation also turns on registration of both plug-ins.
                    iex = true;
                    rt = true;
                    it = true;
                }
                else if (args[i] == "-iee")                         // Vlozeni Error Extractor
                {
                    iex = true;
                    rt = true;
                    ie = true;
                }
                else if (args[i].Contains("-repair"))             // Vlozeni testovacich pluginu a validaci
                {
                    // -repair sets every step and forces think time 1 and timeout 0. Because those
                    // values are no longer -1, any later -tt or -to is ignored, so "-repair -tt5"
                    // keeps 1.
                    timeToChange = 1;
                    timeoutToChange = 0;
                    ie = true;
                    it = true;
                    iex = true;
                    rt = true;
                    rc = true;
                }
                else if (args[i].Contains("-rtp"))                 // Zaregistrovani web test plug in
                {
                    // These switches are matched with Contains, so any argument holding the
                    // letters anywhere counts as the switch and not as a file.
                    rt = true;
                }
                else if (args[i].Contains("-rrp"))                 // Zaregistrovani Request Plug In
                {
                    iex = true;
                }
                else if (args[i].Contains("-rc"))                  // Opravi cisla requestu
                {
                    rc = true;
                }
                else if (args[i].Substring(0, 3) == "-ti")             // Vlozeni Think Times idems-li opravovat cisla requestu
                {
                    // The first -ti value is kept; ti only changes behaviour when -rc or -repair
                    // also selected request renumbering.
                    if (tiset == -1)
                    {
                        // Povoleno pouze jednou
                        tiset = Convert.ToInt32(args[i].Substring(3));
                    }
                    ti = true;
                }
                else if (args[i].Contains("*"))                     // Zpracovani patternu
                {
                    // An argument containing an asterisk is expanded to the matching files.
                    files = processPattern(args[i], files);
                }
                else                                                // Zbyle argumenty jsou soubory na upravu, ktere zaradim do stringu
                {
                    // Paths are gathered into one semicolon-separated string and split after the
                    // loop.
                    files += args[i] + ";";
                }
            }

            // Není nastavena žádná konfigurace
            if (timeToChange == -1 && timeoutToChange == -1 && !ie && !it && !rt && !iex && !rc)
            {
                // Help is printed but execution continues, so any listed files are still opened
                // through Utils and closed with no steps applied.
                printHelp();
            }

            // splituju vsechny soubory naraz - tim se zbavim bordelu, kdy args obsahuje i nektere prepinace programu
            string[] filesarray = files.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            // Only the first validator, extractor and plug-in of each kind from the configuration
            // is used, and only when both its switch and a configured entry exist.
            Parser parser = Parser.Instance;
            if (ie && Extractors.Length > 0) parser.SetExtractionObject(Extractors[0]);
            if (iex && RequestPlugins.Length > 0) parser.SetRequestPlugin(RequestPlugins[0]);
            if (it && Validators.Length > 0) parser.SetValidationObject(Validators[0]);
            if (rt && WebTestPlugins.Length > 0) parser.SetWebtestPlugin(WebTestPlugins[0]);

            // Budu generovat jednotlive soubory
            foreach (string filename in filesarray)
            {
                try
                {
                    // One Utils per file; the steps below always run in this order, and think
                    // times and timeouts are changed before renumbering and insertions.
                    Utils utilsBuilder = new Utils(filename, replace);

                    // 1)  Pokud jsem vybral Think Times
                    if (timeToChange != -1)
                    {
                        Console.Write("Changing think times in file " + filename + " to value " + timeToChange + "... ");
                        utilsBuilder.ChangeThinkTimes(timeToChange);
                        Console.WriteLine("Done");
                    }

                    // 2)  Pokud jsem vybral Timeouty
                    if (timeoutToChange != -1)
                    {
                        Console.Write("Changing timeouts in file " + filename + " to value " + timeoutToChange + "... ");
                        utilsBuilder.ChangeTimeout(timeoutToChange);
                        Console.WriteLine("Done");
                    }

                    // 3)  Pokud je v pozadi potreba poopravit pocitadla requestu
                    if (rc)
                    {
                        Console.Write("Changing request IDs in file " + filename + "... ");
                        // With -ti, renumbering also uses tiset; otherwise it is called with false
                        // and 0.
                        if (ti)
                            utilsBuilder.ChangeURLCounter(true, tiset);     // s upravou think times
                        else
                            utilsBuilder.ChangeURLCounter(false, 0);        // v tomto pade to treba nemeni ...
                        Console.WriteLine("Done");
                    }

                    // 4)  Pokud mam v pozadi vkladat extractory
                    if (iex)
                    {
                        // The request plug-in is registered here, under the iex flag.
                        Console.Write("Registering Request plug-in in file " + filename + "... ");                       
                        utilsBuilder.RegisterRequestPlugin();
                        Console.WriteLine("Done");
                    }
                    // 5)  Pokud mam v pozadi vkladat pluginy Webtestu
                    if (rt)
                    {
                        Console.Write("Registering WebTest plug-in in file " + filename + "... ");
                        utilsBuilder.RegisterTestPlugin();
                        Console.WriteLine("Done");
                    }

                    //  6) Pokud je v pozadi potreba vlozit Title Validatory do requestu
                    if (it)
                    {
                        Console.Write("Inserting validation rules in file " + filename + "... ");
                        utilsBuilder.AddTitleValidator();
                        Console.WriteLine("Done");
                    }
                    //  7) Pokud je v pozadi potreba vlozit extractory do requestu
                    if (ie)
                    {
                        Console.Write("Inserting extraction rules in file " + filename + "... ");
                        utilsBuilder.AddErrorExtractor();
                        Console.WriteLine("Done");
                    }
                    // Zavru soubor
                    utilsBuilder.Close();
                }
                catch (Exception e)
                {
                    // A failure in one file is reported, and the loop moves on to the next file.
                    Console.WriteLine("Error while processing file " + filename + ": " + e.Message);
                } // end_try

                // Blank line separating the output of consecutive files.
                Console.WriteLine();
            } // end_foreach - pro vsechny soubory
        }

        /// <summary>
        /// Prints the Czech usage text listing the switches StartConsole accepts.
        /// </summary>
        private static void printHelp()
        {
            Console.WriteLine();
            Console.WriteLine("Utilita pro hromadnou změnu atributů ve webtestu");
            Console.WriteLine("Pokud nepoužijete přepínač -r, program vytvoří kopie souborů s příponou .wtu");
            Console.WriteLine();
            Console.WriteLine("Použití:");
            Console.WriteLine("WebTestUtils.exe -r -ttX -toX -itv -iee -rtp -rrp -rc -tiX file1 file2 ...");
            Console.WriteLine();
            Console.WriteLine("-r      ... program přepíše původní soubory");
            Console.WriteLine("-ttX    ... změna Think Times na hodnotu X");
            Console.WriteLine("-toX    ... změna Timeout na hodnotu X");
            Console.WriteLine("-itv    ... vloží první Validation Rule do requestů, kde není");
            Console.WriteLine("-iee    ... vloží první Extraction Rule do requestů, kde není");
            Console.WriteLine("            při vkládání validatorů a extractorů se zaroveň registrují pluginy");
            Console.WriteLine("-rtp    ... zaregistruje první webtest plugin");
            Console.WriteLine("-rrp    ... zaregistruje první reguest plugin");
            Console.WriteLine("-rc     ... opravi cislovani requestu");
            Console.WriteLine("-tiX    ... opravi cislovani requestu - cislo testu (jen v kombinaci s -rc)");
            Console.WriteLine("-repair ... opravi test kombinaci -tt1 -to0 -itv -iee -rtp -rrp -rc");
            Console.WriteLine("files   ... soubory .webtest, které chcete převést (seznam oddělený mezerami)");
            Console.WriteLine("            je možné použití vzorů (*.webtest, *.*, C:\\TMP\\*.webtest,...)");
        }

        /// <summary>
        /// Expands a wildcard argument and appends each match to Files with a trailing semicolon,
        /// then returns the extended string.
        /// </summary>
        private static string processPattern(string Pattern, string Files)
        {
            DirectoryInfo dir;
            string path;
            if (Pattern.Contains(Path.DirectorySeparatorChar.ToString()))
            {
                // Splits at the last separator: "C:\TMP\*.webtest" gives directory "C:\TMP\" and
                // pattern "*.webtest", and each match is added as "C:\TMP\name.webtest;".
                int pos = Pattern.LastIndexOf(Path.DirectorySeparatorChar);
                path = Pattern.Substring(0, pos + 1);
                Pattern = Pattern.Substring(pos + 1);
                dir = new DirectoryInfo(path);
            }
            else
            {
                // With no directory part the current directory is searched, and bare file names
                // are added.
                path = "";
                dir = new DirectoryInfo(".");
            }

            FileInfo[] fis = dir.GetFiles(Pattern);
            foreach (FileInfo fi in fis)
            {
                Files += path + fi.Name + ";";
            }
            return Files;
        }
        #endregion
    }
}
