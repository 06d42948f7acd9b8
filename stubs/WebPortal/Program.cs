// Stand-in for the school web portal whose pages the teacher client opens in a browser control
// at http://<Global.IP>/classroom/... (Global.IP is the host of ConnIn, so the port is 80):
// forum/index.php (shows the user, class and school it was opened for), UploadingAudio.php (a
// file form; a posted file is saved under Upload/ and its URL shown in the element "fileUrl",
// with "operation" 1 while uploading and 0 otherwise) and aliPlayVideo.php (shows the video id
// and play auth it was given). Listens on 127.0.0.1, port from the first argument (default 80).
using System;
using System.IO;
using System.Net;
using System.Text;

int port = args.Length > 0 ? int.Parse(args[0]) : 80;
var listener = new HttpListener();
listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
listener.Start();
Console.WriteLine("WebPortal stand-in on http://127.0.0.1:" + port + "/classroom/");
Directory.CreateDirectory("Upload");

while (true)
{
    HttpListenerContext ctx = listener.GetContext();
    var req = ctx.Request;
    string path = req.Url.AbsolutePath.ToLowerInvariant();
    string body = null;
    string H(string name) => WebUtility.HtmlEncode(req.QueryString[name] ?? "");
    try
    {
        if (path == "/classroom/forum/index.php")
            body = "<h1>互动讨论</h1><p>user " + H("u") + ", type " + H("t") + ", class " + H("c") + ", school " + H("s") + "</p>";
        else if (path == "/classroom/aliplayvideo.php")
            body = "<h1>视频播放</h1><p id=\"video\">" + H("v") + "</p><p id=\"auth\">" + H("p") + "</p>";
        else if (path == "/classroom/uploadingaudio.php")
            body = "<form method=\"post\" enctype=\"multipart/form-data\" onsubmit=\"document.getElementById('operation').innerText='1'\">"
                + "<input type=\"file\" name=\"file\" accept=\"audio/*\"><input type=\"submit\" value=\"上传\"></form>"
                + "<div id=\"operation\">0</div><div id=\"fileUrl\">" + (req.HttpMethod == "POST" ? SaveUpload(req) : "") + "</div>";
        else if (path.StartsWith("/classroom/upload/") && File.Exists("Upload/" + Path.GetFileName(req.Url.AbsolutePath)))
        {
            byte[] file = File.ReadAllBytes("Upload/" + Path.GetFileName(req.Url.AbsolutePath));
            ctx.Response.OutputStream.Write(file, 0, file.Length);
        }
        else
            ctx.Response.StatusCode = 404;
        if (body != null)
        {
            byte[] html = Encoding.UTF8.GetBytes("<!DOCTYPE html><html><head><meta charset=\"utf-8\"></head><body>" + body + "</body></html>");
            ctx.Response.ContentType = "text/html; charset=utf-8";
            ctx.Response.OutputStream.Write(html, 0, html.Length);
        }
    }
    catch (Exception ex)
    {
        Console.WriteLine(ex.Message);
        ctx.Response.StatusCode = 500;
    }
    ctx.Response.Close();
}

// Saves the first file part of a multipart/form-data post under Upload/ and returns its URL.
static string SaveUpload(HttpListenerRequest req)
{
    var ms = new MemoryStream();
    req.InputStream.CopyTo(ms);
    byte[] data = ms.ToArray();
    string text = Encoding.Latin1.GetString(data);
    string boundary = "--" + req.ContentType.Substring(req.ContentType.IndexOf("boundary=") + 9).Trim('"');
    int name = text.IndexOf("filename=\"") + 10;
    string fileName = DateTime.Now.ToString("yyyyMMddHHmmssfff") + Path.GetExtension(text.Substring(name, text.IndexOf('"', name) - name));
    int start = text.IndexOf("\r\n\r\n", name) + 4;
    int end = text.IndexOf("\r\n" + boundary, start);
    File.WriteAllBytes("Upload/" + fileName, data[start..end]);
    return "http://" + req.UserHostName + "/classroom/Upload/" + fileName;
}
