/*
 * Sends a zip to the upload endpoint as a multipart form with one file field, wrapped in
 * ProgressContent so that each chunk written updates Utilityfunctions.UploadPercentage.
 * CallApiWithFile is the awaitable variant that reports progress and errors to the on-screen log,
 * while CallApiWithFileSilent blocks on the same request and writes only to the log file. Both
 * create a fresh cts per call and take the endpoint from the UPLOAD_URL environment variable when
 * it is set, otherwise from Constants.UploadUrl. FileUploadProgressChanged is a separate handler
 * for WebClient progress events.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using utils;

namespace upload
{
    class UploadCall
    {
        /// <summary>
        /// One client is shared by every upload, so connections are reused rather than opened for
        /// each call.
        /// </summary>
        private static readonly HttpClient httpClient = new HttpClient();
        /// <summary>
        /// Replaced at the start of each upload; cancelling the current source from elsewhere
        /// aborts the request in flight, which then ends in the OperationCanceledException handler.
        /// </summary>
        public static CancellationTokenSource cts;
        public static async Task<bool> CallApiWithFile(string filePath)
        {
            cts = new CancellationTokenSource();

            string url = Environment.GetEnvironmentVariable("UPLOAD_URL") ?? Constants.UploadUrl;

            try
            {
                using var content = new MultipartFormDataContent();
                using var fileStream = new FileStream(filePath, FileMode.Open);
                var fileContent = new StreamContent(fileStream);
                fileContent.Headers.ContentDisposition = new ContentDispositionHeaderValue("form-data")
                {
                    Name = "file",
                    FileName = Path.GetFileName(filePath)
                };
                fileContent.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");

                content.Add(fileContent);

                using var progressContent = new ProgressContent(content, (sent, total) =>
                {
                    // Percentage of bytes written so far: 2048 of 8192 gives 25.
                    Utilityfunctions.UploadPercentage = (int)Math.Round((double)sent / total * 100);
                    string msg = "Uploading:" + Utilityfunctions.UploadPercentage.ToString() + "%";

                    // Values up to 99 go to the on-screen log; 100 is written only to the log
                    // file.
                    if(Utilityfunctions.UploadPercentage <=99)
                    {
                        Utilityfunctions.log_textbox_exposewrap(msg);
                    }                    
                    else
                    {
                        Logging.logInfo(msg);
                    }                    
                });
                var response = await httpClient.PostAsync(url, progressContent, cts.Token);

                if (response.IsSuccessStatusCode)
                {
                    Logging.logInfo("File uploaded successfully");
                    return true;
                }
                else
                {
                    Logging.logInfo($"Failed to upload with status code: {response.StatusCode}");
                    Utilityfunctions.log_textbox_exposewrap("Error sharing logs");
                    return false;
                }
            }
            catch (OperationCanceledException)
            {
                Logging.logError("Upload was cancelled.");
                return false;
            }
            catch (Exception e)
            {
                string errorMsg = "Please ensure you have access to the internet";
                // Any message mentioning 500 or 413 shows the generic sharing error; anything else
                // is presented as a connectivity problem.
                if (e.Message.Contains("500") || e.Message.Contains("413")) { errorMsg = "Error sharing logs"; }

                Utilityfunctions.log_textbox_exposewrap(errorMsg);
                Logging.logError("Error in uploading: " + e.Message);
                return false;
            }
        }

        public static bool CallApiWithFileSilent(string filePath)
        {
            cts = new CancellationTokenSource();

            string url = Environment.GetEnvironmentVariable("UPLOAD_URL") ?? Constants.UploadUrl;

            try
            {
                using var content = new MultipartFormDataContent();
                using var fileStream = new FileStream(filePath, FileMode.Open);
                var fileContent = new StreamContent(fileStream);
                fileContent.Headers.ContentDisposition = new ContentDispositionHeaderValue("form-data")
                {
                    Name = "file",
                    FileName = Path.GetFileName(filePath)
                };
                fileContent.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");

                content.Add(fileContent);

                using var progressContent = new ProgressContent(content, (sent, total) =>
                {
                    Utilityfunctions.UploadPercentage = (int)Math.Round((double)sent / total * 100);


                    // Throttles the log to every value up to 10, every value from 90, and
                    // multiples of 10 in between, so 37 is skipped while 40 and 93 are logged.
                    // Because the callback runs once per chunk, the same percentage can be logged
                    // more than once.
                    if (Utilityfunctions.UploadPercentage <= 10 || Utilityfunctions.UploadPercentage >= 90 || Utilityfunctions.UploadPercentage % 10 == 0)
                    {
                        string msg = "Uploading: " + Utilityfunctions.UploadPercentage.ToString() + "%";
                        Logging.logInfo(msg);
                    }
                });
                // Blocks because this path runs synchronously on a Task.Run worker. GetResult throws
                // the failure itself, so a cancel reaches the cancel handler.
                var response = httpClient.PostAsync(url, progressContent, cts.Token).GetAwaiter().GetResult();

                if (response.IsSuccessStatusCode)
                {
                    Logging.logInfo("File uploaded successfully");
                    return true;
                }
                else
                {
                    Logging.logInfo($"Failed to upload with status code: {response.StatusCode}");
                    // The response body is read synchronously and logged to show why the server
                    // refused the file.
                    var body = response.Content.ReadAsStringAsync().Result;
                    Logging.logInfo("Failed to upload with message: " + body);
                    
                    return false;
                }
            }
            catch (OperationCanceledException)
            {
                Logging.logError("Upload was cancelled.");
                return false;
            }
            catch (Exception e)
            {
                Logging.logError("Error in uploading: " + e.Message);
                Logging.logError("detailed " + e.InnerException?.ToString());
                return false;
            }
        }


        /// <summary>
        /// Maps WebClient upload progress onto UploadPercentage. Values below 50 are doubled, so 24
        /// shows as 48. Exactly 50, and values from 51 to 99, keep the current percentage, while
        /// 100 or more pins it at 100. A zero, or a value equal to the current percentage, is
        /// ignored.
        /// </summary>
        public static void FileUploadProgressChanged(object sender, UploadProgressChangedEventArgs e)
        {
            if (e.ProgressPercentage > 0 && e.ProgressPercentage != Utilityfunctions.UploadPercentage)
            {
                int tempC = Utilityfunctions.UploadPercentage;
                if (e.ProgressPercentage < 50)
                {
                    tempC = e.ProgressPercentage * 2;
                }
                else if (e.ProgressPercentage == 50)
                {
                    tempC = Utilityfunctions.UploadPercentage;
                }
                else if (e.ProgressPercentage >= 100)
                {
                    Logging.logInfo("Percentage:" + e.ProgressPercentage.ToString());
                    tempC = Utilityfunctions.UploadPercentage = 100;
                }

                Utilityfunctions.UploadPercentage = tempC;
                Utilityfunctions.log_textbox_exposewrap("Uploading:" + tempC.ToString() + "%");
            }
        }
    }
}
