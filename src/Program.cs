/*
 * Drives a command-line batch run: Main takes a working directory and either one .asc file or a
 * .lst file that names .asc files, applies the -p, -d and -v switches, and makes the working
 * directory current for the rest of the run. It first copies the .syrinex control files from the
 * starting directory into the working directory. It then sends each series through processASC,
 * where a new SYRINEXAsc reads the file and runs its engine, and on success DETAILS.HTM is copied
 * and graphs are drawn. One ChartConfig and the full argument array go to every series, and the
 * static bPause flag set in Main is read by processLST.
 */
using System;
using System.IO;
using System.Diagnostics;
using log4net;
using log4net.Config;
using System.Xml.Serialization;
using SYRINEX.Tools;
using System.Reflection;

namespace SYRINEX
{
    class Program
    {
        private double[] histdata = new double[100];
        short[] int_objective = new short[4];
        /// <summary>
        /// Static because Main and processLST are static; set by -p and only checked between series
        /// in processLST, so a single .asc run never pauses.
        /// </summary>
        static bool bPause = false;

        ChartConfig MyChartConfig = new ChartConfig();
        SYRINEXAsc ascfile = new SYRINEXAsc();

        /// <summary>
        /// The logger exists as soon as the class is initialized, but its appenders and levels come
        /// from XmlConfigurator.Configure, which Main calls before it logs anything.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        static void Main(string[] args)
        {
            XmlConfigurator.Configure();

            if (log.IsInfoEnabled) log.Info("Program Start");

            Debug.WriteLine(System.Windows.Forms.SystemInformation.TerminalServerSession);

            // Both the directory and the file are required; with fewer than two arguments only the
            // usage text is printed and Main returns normally with exit code 0, so -v alone also
            // shows usage rather than the version.
            if (args.Length < 2)
            {
                Console.Write("usage: directory asc_file or asc_filelist\n");
                Console.Write("       directory  - required path where files are located\n");
                Console.Write("       asc_file   - required file with a file extention of .asc\n\n");
                Console.Write("       asc_filelist   - required file containing a list of the ASC files\n\n");
                Console.Write("       -ng\t\tNo Graphs will be displayed overides all settings. \n\n");

                Console.Write("       -ni       No Interventions displayed on the graph.\n\n");

                Console.Write("       -nl\t\tNo Limits will be displayed on forecast graphs. \n\n");

                Console.Write("       -a\t\tCreate the Actuals graph\n");
                Console.Write("       -ac\t\tCreate the Actuals Cleansed graph\n");
                Console.Write("       -af\t\tCreate the Actuals and Forecast graph\n");
                Console.Write("       -aff\t    Create the Actuals Fit and Forecast graph\n");
                Console.Write("       -ar\t\tCreate the Actuals Residuals graph\n");
                Console.Write("       -f\t\tCreate the Forecast graph\n");
                Console.Write("       -ff\t\tCreate the Fitted Values and Forecast graph\n");
                Console.Write("       -p\t\tWill pause till a key is pressed after each series.\n");
                Console.Write("       -r\t\tCreate the Residuals graph\n");
                Console.Write("       -v        Display Program Version Information. \n\n");
                if (log.IsInfoEnabled) log.Info("There were no command line parameters!");
            }
            else
            {
                // Only IOException is caught here; other exception types thrown in Main propagate,
                // while processLST and processASC catch their own errors.
                try
                {
                    string curpath;
                    string sourcepath;
                    // The starting directory is captured before the working directory becomes
                    // current, because the control files are copied from it and it is made current
                    // again after processing.
                    sourcepath = Directory.GetCurrentDirectory();
                    Console.WriteLine("The current directory is {0}", sourcepath);
                    Console.WriteLine("Working Path is: {0}", args[0]);
                    Console.WriteLine("File is: {0}", args[1]);
                    if (log.IsInfoEnabled) log.Info("The current directory is " + sourcepath);
                    if (log.IsInfoEnabled) log.Info("Working Path is: " + args[0]);
                    if (log.IsInfoEnabled) log.Info("File is: " + args[1]);

                    string strPath = args[0];
                    string strFile = args[1];
                    string ext;

                    // check to see if the requested directory exists
                    // if not bail and scream frantically
                    if (!Directory.Exists(strPath))
                    {
                        Console.WriteLine("\nThe specified directory: {0} does not exist!", strPath);
                        Console.WriteLine("Processing will be halted.");
                        // also log this
                        if (log.IsInfoEnabled) log.Info("The specified directory: " + strPath + " does not exist!");
                        if (log.IsInfoEnabled) log.Info("Processing will be halted.");
                        // A missing working directory ends the process with exit code -1 before
                        // any switch is examined.
                        System.Environment.Exit(-1);
                    }

                    //Check for switches and adjust environment accordingly.
                    foreach (String arg in args)
                    {
                        // Unknown switches such as -ng or -a are not acted on here. The whole args
                        // array is passed on to SYRINEXAsc through sArgs.
                        switch (arg.ToUpper())
                        {
                            case "-P":
                                bPause = true;
                                break;

                            case "-D":    //Setting debugging to high on the command line.
                                // Raising the root level to DEBUG lets the Debug messages in
                                // copyafsfiles, copydetails and processASC appear for the rest of
                                // the run.
                                log4net.Repository.Hierarchy.Hierarchy hierarchy = (log4net.Repository.Hierarchy.Hierarchy)LogManager.GetRepository();
                                hierarchy.Root.Level = hierarchy.LevelMap["DEBUG"];
                                break;

                            case "-V":    //Print the Version and Quit.
                                string strAsbDNVersion = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).ProductVersion;
                                Console.Write("Aboxdn Version: {0} \n", strAsbDNVersion);
                                // -v exits with code 0 before any file is copied or processed.
                                System.Environment.Exit(0);
                                break;
                        }
                    }

                    if (log.IsDebugEnabled) log.Info("Debug level logging has been enabled!");

                    // From here on, relative paths resolve against the working directory: with
                    // arguments "data" and "sales.asc", the file checked and read is
                    // data\sales.asc, and current.inp and the list entries resolve there too.
                    Directory.SetCurrentDirectory(strPath);
                    curpath = Directory.GetCurrentDirectory();
                    Console.WriteLine(Directory.GetCurrentDirectory() + "\n\n");

                    if (File.Exists(strFile))
                             {
                        // The control files are copied before the extension is checked, so they
                        // are copied even when the extension is not recognised; the result needs
                        // no check because a failed copy ends the process.
                        copyafsfiles(sourcepath, curpath);

                        var MyChartConfig=new ChartConfig();

                        ext = System.IO.Path.GetExtension(strFile);
                        // The match is case-insensitive, so "SALES.Asc" is handled as .ASC; any
                        // other extension processes nothing but still restores the starting
                        // directory.
                        switch (ext.ToUpper())
                        {
                            case ".LST":
                                if (log.IsInfoEnabled) log.Info("Processing a List of Files.");
                                processLST(strFile, sourcepath, curpath, MyChartConfig, args);
                                break;
                            case ".ASC":
                                if (log.IsInfoEnabled) log.Info("Processing a Single File.");
                                processASC(curpath, strFile, MyChartConfig, args);
                                break;
                            default:
                               // Do nothing in particular.
                                break;
                        }
                        Directory.SetCurrentDirectory(sourcepath);
                    }
                    else
                    {
                        Console.WriteLine("\nThe list file ( {0} ) was not found!", strFile);
                        if (log.IsInfoEnabled) log.Info("The List File: " + strFile + " was not found!");
                    }
                }
                catch (IOException e)
                {
                    Console.WriteLine(e.ToString());
                    if (log.IsInfoEnabled) log.Info("Error detected, error information to follow: ", e);
                }
            }
        }

        /// <summary>
        /// Copy the required SYRINEX files
        /// </summary>
        private static bool copyafsfiles(string source, string dest)
        {
            if (log.IsDebugEnabled) log.Debug("Enter copyafsfiles.");
            try
            {
                // Control files come from a control folder under the starting directory; if that
                // folder does not exist nothing is copied and true is returned.
                string sCtrlPath = Path.Combine(source, "control");
                string sBasename;
                string sDestFileName;

                if (log.IsDebugEnabled) log.Debug("Control Path: " + sCtrlPath);

                if (System.IO.Directory.Exists(sCtrlPath))
                { // get the syrinex file list

                    // Only files directly inside the control folder are found, not those in
                    // subfolders, and each one overwrites any file of the same name in the
                    // destination.
                    string[] syrinexFiles = Directory.GetFiles(sCtrlPath, "*.syrinex");
                    // copy each "syrinex" file to the destination directory

                    foreach (string s in syrinexFiles)
                    {
                        // get the base file name
                        sBasename = Path.GetFileName(s);
                        sDestFileName = Path.Combine(dest, sBasename);
                        if (log.IsDebugEnabled) log.Debug("Destination File Name: " + sDestFileName);

                        // copy the file
                        File.Copy(s, sDestFileName, true);
                    } //end foreach
                }//end if
            } //end try
            catch (Exception e)
            {
                Console.WriteLine("Error copying SYRINEX files to destination directory.\n\n" + e.ToString());
                if (log.IsInfoEnabled) log.Info("Error copying SYRINEX files to destination directory.", e);
                // Any copy failure ends the process with exit code 1, so a caller only ever sees
                // true returned.
                System.Environment.Exit(1);
            } //end catch
            return true;
        }


        /// <summary>
        /// copydetails routine
        /// copy the details.htm to a file name based
        /// on the input file name
        /// </summary>
        private static bool copydetails(string path, string seriesname)
        {
            // DETAILS.HTM in path is copied to the series base name with .HTM: path C:\work and
            // seriesname data\sales.asc give C:\work\sales.HTM, because the directory and
            // extension of seriesname are dropped.
            string sDOrigName = "DETAILS.HTM";
            string sDOrigFileName = Path.Combine(path, sDOrigName);
            string sBasename;
            string sDestFileName;

            try
            {
                // A missing DETAILS.HTM is reported but still returns true; only an exception
                // during the copy returns false.
                if (System.IO.File.Exists(sDOrigFileName))
                {
                    sBasename = Path.GetFileNameWithoutExtension(seriesname);

                    sDestFileName = Path.Combine(path, sBasename + ".HTM");
                    if (log.IsDebugEnabled) log.Debug("Copy Details.htm to File Name: " + sDestFileName);

                    // copy the file
                    File.Copy(sDOrigFileName, sDestFileName, true);

                } //end if
                else
                {
                    Console.WriteLine("Error Details.htm file was not found.");
                    if (log.IsDebugEnabled) log.Debug("Error Details.htm file was not found.");
                }
            } //end try
            catch (Exception e)
            {
                Console.WriteLine("An error occured while trying to copy the details.htm file. \n" + e.ToString());
        if (log.IsInfoEnabled) log.Info("An error occured while trying to copy the details.htm file.", e);
                return false;
            } //end catch
            return true;
        }//end copydetails routine


        /// <summary>
        /// Handles one series in a fixed order: write current.inp, read the .asc file, run the
        /// engine, then copy details and draw graphs only when Error is 0; true is returned even
        /// when Error is nonzero.
        /// </summary>
        private static bool processASC(string sPath, string ASCFile, ChartConfig MyChartConfig, string[] args)
        {
            Stopwatch stopWatch = new Stopwatch();

            try
            {
                if (log.IsDebugEnabled) log.Debug("Creating AFSASC object.");
                // A fresh SYRINEXAsc is built for each series, so nothing carries over between
                // series except the shared ChartConfig and the argument array.
                var ascfile = new SYRINEXAsc();

                ascfile.SYRINEXChartConfig=MyChartConfig;
                ascfile.sArgs = args;

                // start the stopwatch timer
                stopWatch.Start();

                // create the current.inp file holding the series name
                if (!create_current(ASCFile)) {
                    // Failing to write current.inp ends the whole run with exit code -1, even in
                    // the middle of a list.
                    System.Environment.Exit(-1);
                }

                // When reading fails the method returns early, so no elapsed time is printed for
                // that series.
                if (ascfile.ReadASCFile(ASCFile))
                {
                    ascfile.RunEngine();

                    if (ascfile.Error == 0)
                    {
                        // The base name keeps neither directory nor extension, so "sales.asc"
                        // gives "sales", which makeMSGraph receives together with the working
                        // path.
                        string ofilebase = Path.GetFileNameWithoutExtension(ASCFile);
                        copydetails(sPath, ASCFile);
                        if (log.IsDebugEnabled) log.Debug("Call makeMSGraph method.");
                        ascfile.makeMSGraph(sPath, ofilebase);
                    }
                    ascfile = null;
                    GC.Collect();
                }
                else
                {
                    // An empty file name fails without a message; any other failed read prints
                    // that the file was not processed.
                    if (ASCFile.Equals(""))
                    {
                        return false;
                    }
                    else
                    {
                        Console.Write("File was not processed.\n\n");
                        if (log.IsInfoEnabled) log.Info("Processing was not complete.");
                        ascfile = null;
                        return false;
                    }
                }

                // stop the stop watch
                // and display time elapsed
                stopWatch.Stop();
                Console.WriteLine("Time elapsed: {0}\n", stopWatch.Elapsed);
                if (log.IsInfoEnabled) log.Info("Time elapsed: " + stopWatch.Elapsed);
            } //end try
            catch (Exception e)
            {
                Console.WriteLine("An error occured, details to follow:\n\n" + e.ToString());
                if (log.IsInfoEnabled) log.Info("An error occured, details to follow:", e);
                return false;
            } //end catch

            return true;
        }

        // writes the series name to current.inp in the current directory
        private static bool create_current(string series_name)
        {
            try
            {
                // The relative name places current.inp in the current directory, which Main set to
                // the working path; the file is rewritten for each series, so it holds only the
                // latest name.
                System.IO.File.WriteAllText("current.inp", series_name);
            }
            catch (Exception e)
            {
                Console.WriteLine("There was and error writing to the file current.inp.\n\nThe program will now exit. \n");
                if (log.IsInfoEnabled) log.Info("An error occured, details to follow:", e);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns false only for IOException; other exceptions such as UnauthorizedAccessException
        /// reach the caller, and a file that does not exist raises no error, so true is returned.
        /// </summary>
        private static bool TryToDelete(String f)
        {
            try
            {
                File.Delete(f);
                return true;
            }
            catch (IOException)
            {
                return false;
            }
        }
        //
        // Processes each ASC file named in the list file.
        //
        private static bool processLST(string sListFile, string orgPath, string CurPath, ChartConfig MyChartConfig, string[] args)
        {
            long iFileNo = 0;
            string sinFile;
            Stopwatch stopWatch = new Stopwatch();
            System.IO.StreamReader file = null;

            try
            {
                stopWatch.Start();
                file = new System.IO.StreamReader(sListFile);
                // Lines are passed on exactly as read, without trimming, so a name with leading or
                // trailing spaces reaches processASC unchanged.
                while ((sinFile = file.ReadLine()) != null)
                {

                    // A blank line only prints a separator and is not counted.
                    if (sinFile.Equals(""))
                    {
                        Console.WriteLine("===========================\n");
                    }
                    else
                    {
                        Console.WriteLine("===========================\n");
                        if (log.IsInfoEnabled) log.Info("===========================");

                        Console.WriteLine("Reading file: {0}", sinFile);
                        if (log.IsInfoEnabled) log.Info("Reading file: " + sinFile);

                        // The result is ignored, so a failed series does not stop the loop, and
                        // iFileNo counts series attempted, not series that succeeded.
                        processASC(CurPath, sinFile, MyChartConfig, args);
                        iFileNo++;


                        if (bPause)
                        {
                            Console.WriteLine("Press any key to continue .....\n\n");
                            // With -p the run waits here for a key after every non-blank entry,
                            // including the last.
                            Console.ReadKey();
                        }
                    }

                } // end while
                Console.WriteLine("\nNumber of ASC files {0}\n", iFileNo);
                file.Close();


                // stop stopwatch
                stopWatch.Stop();
                Console.WriteLine("Total Time elapsed: {0}\n", stopWatch.Elapsed);
                if (log.IsInfoEnabled) log.Info("Total Time elapsed: " + stopWatch.Elapsed);
            }
            catch (Exception e)
            {
                Console.WriteLine("An error occured, details to follow:\n\n" + e.ToString());
                if (log.IsInfoEnabled) log.Info("An error occured, details to follow:", e);
                return false;
            }
            finally
            {
                // Closes the reader when an exception leaves the loop early; after the normal
                // close in the try block, closing again has no further effect.
                if (file != null)
                    file.Close();
            }
            return true;
        }


    } //end class Program
}
