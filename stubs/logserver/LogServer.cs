// Stand-in for the log server at Constants.UploadUrl: an HTTP server on 127.0.0.1 that takes the
// multipart POST of UploadCall (form field "file"), saves the file into a folder and answers 200.
// Usage: mono logserver.exe PORT FOLDER, then UPLOAD_URL=http://127.0.0.1:PORT/log for the program.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;

static class LogServer
{
    static int Main(string[] args)
    {
        if (args.Length != 2 || !int.TryParse(args[0], out int port))
        {
            Console.Error.WriteLine("Usage: logserver.exe PORT FOLDER");
            return 1;
        }
        Directory.CreateDirectory(args[1]);
        var listener = new HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        listener.Start();
        Console.WriteLine("Listening on http://127.0.0.1:" + port + "/");
        while (true)
        {
            HttpListenerContext context = listener.GetContext();
            string saved = null;
            try
            {
                saved = SaveUpload(context.Request, args[1]);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("Bad upload: " + e.Message);
            }
            context.Response.StatusCode = saved == null ? 400 : 200;
            byte[] answer = Encoding.UTF8.GetBytes(saved == null ? "no file" : "saved " + Path.GetFileName(saved));
            try
            {
                context.Response.OutputStream.Write(answer, 0, answer.Length);
                context.Response.Close();
            }
            catch (Exception e) when (e is IOException || e is HttpListenerException)
            {
                // The client went away (a cancelled upload); serve the next request.
                Console.Error.WriteLine("Client gone: " + e.Message);
            }
            if (saved != null)
            {
                Console.WriteLine("Saved " + saved + " (" + new FileInfo(saved).Length + " bytes)");
            }
        }
    }

    /// <summary>
    /// Returns the saved file's path, or null when the request holds no "file" part.
    /// </summary>
    static string SaveUpload(HttpListenerRequest request, string folder)
    {
        Match boundary = Regex.Match(request.ContentType ?? "", "boundary=\"?([^\";]+)\"?");
        if (request.HttpMethod != "POST" || !boundary.Success)
        {
            return null;
        }
        byte[] body;
        using (var memory = new MemoryStream())
        {
            request.InputStream.CopyTo(memory);
            body = memory.ToArray();
        }
        // Latin-1 keeps one char per byte, so offsets in the text are offsets in the body.
        string text = Encoding.GetEncoding("ISO-8859-1").GetString(body);
        string delimiter = "--" + boundary.Groups[1].Value;
        for (int start = text.IndexOf(delimiter); start >= 0;)
        {
            int headerEnd = text.IndexOf("\r\n\r\n", start);
            int next = text.IndexOf("\r\n" + delimiter, headerEnd + 4);
            if (headerEnd < 0 || next < 0)
            {
                return null;
            }
            string headers = text.Substring(start, headerEnd - start);
            Match name = Regex.Match(headers, "name=\"?file\"?[;\r]", RegexOptions.IgnoreCase);
            Match fileName = Regex.Match(headers, "filename=\"?([^\";\r]+)\"?", RegexOptions.IgnoreCase);
            if (name.Success && fileName.Success)
            {
                string path = Path.Combine(folder, Path.GetFileName(fileName.Groups[1].Value));
                using (var file = File.Create(path))
                {
                    file.Write(body, headerEnd + 4, next - headerEnd - 4);
                }
                return path;
            }
            start = next + 2;
        }
        return null;
    }
}
