/*
 * Runs the unattended work of a silent launch entirely inside the SilentApp constructor: either
 * one process dump of the pid given with /task_minidump, or a collection workflow. The workflow
 * calls AcrobatVersionInfo.Init and checks the /track and /product switches against it. It copies
 * AcroLog and, for hng, the dump folder into the output folder, then writes detailed info, zips
 * that folder and uploads the archive. The static zipName is fixed early in initProgram and read
 * by the zip and upload steps. Logging is shut down however the constructor ends.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using utils;

namespace SpikeUI_Main
{
    public class SilentApp
    {
        /// <summary>
        /// The numeric values are fixed; SetworkFlowEnum assigns only cef and hng, so a pnt
        /// component leaves the field at its default of none.
        /// </summary>
        public enum Workflow
        {
            none = 0,
            cef = 1,
            hng = 2,
            pnt = 3,
        }
        private Workflow workflow;
        public static int dumppid = -1;
        /// <summary>
        /// Work runs on Task.Run threads, but each task is waited on, so the constructor returns
        /// only once the dump or the workflow has ended. Any failure, including the
        /// AggregateException that Wait throws, is logged by the catch below.
        /// </summary>
        public SilentApp()
        {
            try
            {
                if(Utilityfunctions.Dumpsonly)
                {
                    Logging.logInfo("Starting dump workflow");
                    string pidstr = "";
                    int pid;
                    // The switch's value is the pid: /task_minidump=4321 dumps process 4321, while
                    // a bare /task_minidump has the value "true", fails the parse and is only
                    // logged.
                    if (MainFormEntry.Parameters.TryGetValue(Constants.CommandLineTaskMiniDump, out pidstr) && int.TryParse(pidstr, out pid))
                    {
                        Task.Run(() => {takeDump(pid); }).Wait();
                    }
                    else
                    {
                        Logging.logError("Error pid not found or invald");
                    }

                }
                else
                {
                    SetworkFlowEnum();

                    // The hng workflow needs /upload on the command line; without it nothing is
                    // collected, though the finally block still shuts logging down.
                    if (workflow == Workflow.hng && !MainFormEntry.Parameters.ContainsKey(Constants.CommandLineUpload))
                    {
                        Logging.logError("Param not found to upload logs for hng workflow");
                        return;
                    }

                    Logging.logInfo("Starting workflow" + workflow.ToString());
                    startWorkflow(workflow);
                }                
            }

            catch (Exception ex)
            {
                Logging.logError("Error"+ex.ToString());                
            }
            finally
            {
                Logging.shutDown();
            }
        }
        /// <summary>
        /// Reads callingComponent as set by MainFormEntry.SetworkFlow; the case-sensitive
        /// comparisons match because the values SetworkFlow stores are all lower case.
        /// </summary>
        public void SetworkFlowEnum()
        {
            if (Utilityfunctions.callingComponent.Equals("cef"))
            {
                workflow = Workflow.cef;
            }
            else if (Utilityfunctions.callingComponent.Equals("hng"))
            {
                workflow = Workflow.hng;
            }            
        }

        /// <summary>
        /// Sets the mini-dump flag and calls DeleteFiles on the task output folder before writing a
        /// dump of the given process there; the hng workflow later copies that same folder into the
        /// output that gets zipped.
        /// </summary>
        public void takeDump(int pid)
        {
            Utilityfunctions.procdumpmini = true;
            string tempdumpoutpath = Utilityfunctions.tempTaskOutputDirPath;
            Utilityfunctions.DeleteFiles(tempdumpoutpath, string.Empty);
            ProcdumpNative.TakeDump(pid, tempdumpoutpath);
        }
        /// <summary>
        /// Order matters: AcrobatVersionInfo.Init must run before PreFlightChecks, because
        /// CheckAcrobatparmas compares the switches with the version and product that Init fills
        /// in.
        /// </summary>
        private void startWorkflow(Workflow curworkflow)
        {
            AutoDetectAcrobatFlavour();
            PreFlightChecks();
            Task.Run(() => {initProgram(curworkflow);}).Wait();
        }

        public static void PreFlightChecks()
        {
            
            Logging.logInfo("****************PreFlightChecks Started*******");
            CheckAcrobatparmas();
            Utilityfunctions.printConfigurationsSilent();            

            Logging.logInfo("****************PreFlightChecks Ended*********");
        }

        /// <summary>
        /// A mismatch is only logged and never stops the run. Both checks compare
        /// case-insensitively.
        /// </summary>
        public static void CheckAcrobatparmas()
        {

            string outp = "";
            // /track is compared with the detected version and /product below with the detected
            // product; a switch that is absent is not checked.
            if ((MainFormEntry.Parameters.ContainsKey(Constants.CommandLineTrack)))
            {
                MainFormEntry.Parameters.TryGetValue(Constants.CommandLineTrack, out outp);
                if (!outp.Equals(AcrobatVersionInfo.version, StringComparison.InvariantCultureIgnoreCase))
                {
                    Logging.logError("Mismatch in version param in command line. passed: "+outp + " expected: "+ AcrobatVersionInfo.version);
                }
            }
            if ((MainFormEntry.Parameters.ContainsKey(Constants.CommandLineProduct)))
            {
                outp = "";
                MainFormEntry.Parameters.TryGetValue(Constants.CommandLineProduct, out outp);
                if (!outp.Equals(AcrobatVersionInfo.product, StringComparison.InvariantCultureIgnoreCase))
                {
                    Logging.logError("Mismatch in product param in command line. passed: " + outp +  " expected: " + AcrobatVersionInfo.product);
                }
            }
        }

        /// <summary>
        /// Starts as Utilityfunctions.zipFileName when the class is first used; initProgram
        /// overwrites it with the setZipname result before any zip is made.
        /// </summary>
        public static string zipName = Utilityfunctions.zipFileName;

        /// <summary>
        /// Swaps a trailing abc.zip for the component name: with zipName logs_abc.zip and
        /// callingComponent hng, the result is logs_hng.zip. A name without that ending comes back
        /// unchanged, and an exception also returns the unchanged name.
        /// </summary>
        public static string setZipname()
        {
            string resultname = zipName;
            try
            {
                string patterntocheck = "abc.zip";
                string patterntoreplace = Utilityfunctions.callingComponent + ".zip";
                if (zipName.EndsWith(patterntocheck))
                {
                    resultname = zipName.Substring(0, zipName.Length- patterntocheck.Length)+patterntoreplace;
                }
                Logging.logInfo("Zipname:"+resultname);
                return resultname;
            }catch(Exception e)
            {
                Logging.logError("fallback to orignal name"+e.Message);
                return resultname;
            }            
        }

        /// <summary>
        /// Runs the collection steps in a fixed order on a worker thread. The zip name is set first
        /// because tCreateZIP and createZIPandUpload both build their paths from zipName.
        /// </summary>
        public static void initProgram(Workflow curworkflow)
        {
            Logging.logInfo("Workflow started...");
            zipName = setZipname();

            Logging.logInfo("Fetching AcroLog Info");
            AcroMon.AcroLog.CopyAcroLog(true);


            if (curworkflow == Workflow.hng)
            {

                // Dumps written by takeDump sit in the task output folder; copying them under
                // Dumps in the output folder puts them inside what gets zipped. A failed copy is
                // logged and the run continues.
                var temppath = Utilityfunctions.tempOutputDirPath + Constants.DumpsOutputFolder;
                if (!Utilityfunctions.CopyDirectory(Utilityfunctions.tempTaskOutputDirPath, temppath, true))
                {
                    Logging.logError("Unable to copy hang logs");
                }
                else
                {
                    Logging.logInfo("hang dumps copied");
                }
            }

            Utilityfunctions.SaveDetailedInfo();

            if (Utilityfunctions.CopyDebugLogFile)
            {
                // Flushes buffered entries so the copied debug log contains everything logged up
                // to this point.
                Logging.flush();
                var filename = Path.GetFileName(Logging.logFilePath);
                Utilityfunctions.CopyFile(Logging.logFilePath, Utilityfunctions.tempOutputDirPath + filename, false);
            }

            createZIPandUpload();
        }

        private void AutoDetectAcrobatFlavour()
        {
            AcrobatVersionInfo.Init();
        }


        /// <summary>
        /// Builds the archive, then uploads it only when it exists and passes the size check. After
        /// a successful upload the zip and the whole output folder are deleted. After a failed
        /// upload or an oversize archive both stay, so a later run that builds the same destination
        /// path finds the zip, and tCreateZIP reuses it instead of compressing again.
        /// </summary>
        public static void createZIPandUpload()
        {
            try
            {
                var destinationzipfilepath = Utilityfunctions.tempOutputDirPath + zipName;
                Logging.logInfo("Data compression in progress. Please wait for a few minutes");
                // An empty result means compression failed, and the run stops before any upload.
                string returnedName = CreateZipContent(destinationzipfilepath);
                if (string.IsNullOrEmpty(returnedName))
                {
                    Logging.logInfo("Problem in compression.Please share logs manually");
                    return;
                }else
                {
                    if (File.Exists(returnedName))
                    {
                        try
                        {
                            string fileName = Path.GetFileName(returnedName);
                            Utilityfunctions.DeleteFiles(Path.GetDirectoryName(returnedName), fileName);
                        }
                        catch (Exception e)
                        {
                            Logging.logError("error in deleting file: " + e.Message);
                        }
                    }
                }

                if (File.Exists(destinationzipfilepath))
                {
                    if (!Utilityfunctions.CheckFileSizeExceedsMaxUpload(destinationzipfilepath))
                    {
                        Logging.logInfo("Uploading");
                        if (uploadContent(destinationzipfilepath))
                        {
                            Logging.logInfo("Uploading done. removing zip");
                            Utilityfunctions.delExistingFile(destinationzipfilepath);
                            Utilityfunctions.DeleteDirectory(Utilityfunctions.tempOutputDirPath, true);
                        }
                        else
                        {
                            Logging.logError("Uploading failed");
                        }                       

                    }
                    else
                    {
                        Logging.logError("Logs Size is large");
                    }
                }
                else
                {
                    Logging.logInfo("Zip does not exist." + destinationzipfilepath);
                }
            }
            catch (Exception e)
            {
                Logging.logError("Error in creating zip or upload" + e.Message);
            }
        }

        public static bool uploadContent(string filename)
        {
            return upload.UploadCall.CallApiWithFileSilent(filename);
        }

        public static string CreateZipContent(string destinationzipfilepath)
        {
            return tCreateZIP(destinationzipfilepath);
        }

        /// <summary>
        /// Returns the destination path on success and an empty string on any failure. The archive
        /// is built from tempOutputDirPath into the temp folder under tempDirPath, then passed to
        /// CopyFile with its third argument set to true. Success is judged by the built archive no
        /// longer being there, after which the temp folder is deleted.
        /// </summary>
        public static string tCreateZIP(string destinationzipfilepath)
        {
            try
            {
                // An archive already at the destination is returned as it is without rebuilding,
                // so its content can predate this run's collection.
                if (File.Exists(destinationzipfilepath))
                {
                    Logging.logInfo("Zip already exist. Skipping");
                    return destinationzipfilepath;
                }
                string temp = Utilityfunctions.tempDirPath + "temp";                
                Directory.CreateDirectory(temp);
                string result = temp + "\\" + zipName;
                Utilityfunctions.zipme(Utilityfunctions.tempOutputDirPath, result);
                if (File.Exists(result))
                {
                    Utilityfunctions.CopyFile(result, destinationzipfilepath, true);
                    if (File.Exists(result)) //CopyFile has logged why the archive did not move
                    {
                        return string.Empty;
                    }
                    Utilityfunctions.DeleteDirectory(temp, true);
                    return destinationzipfilepath;

                }
                else
                {
                    Logging.logError("Zip not created");
                    return string.Empty;
                }
            }
            catch (Exception e)
            {
                Logging.logError("Problem in compression.Please share logs manually");
                Logging.logError(e.ToString());
                return string.Empty;
            }
        }
    }

}
