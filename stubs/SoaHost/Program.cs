// SoaHost: a plain stand-in for the SOA Bridge host program (not part of this project). It loads
// the classroom plug-in, answers HTTP on the address in its config.xml (element Listen, default
// http://127.0.0.1:1236/), hands each POST to SOACommand.ExecutePost and each GET to ExecuteGet,
// serves the files under the plug-in's DownloadFolder(), runs every ICron job of the plug-in on
// its own thread, and prints what Debuger reports.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Raltador.Classroom.DAL.Util;
using Raltador.Classroom.SOA;
using Raltador.SOA.Bridge;

Debuger.OnPrintDebugerInfo = (message, level) => Console.WriteLine(message);
Debuger.OnWriteError = ex => Console.Error.WriteLine(ex);
Debuger.OnWriteErrorString = message => Console.Error.WriteLine(message);

string listen = "http://127.0.0.1:1236/";
try { listen = new XmlConfigUtil("config.xml").Read("Listen"); } catch (Exception) { }
if (args.Length > 0) listen = args[0];

IHttp plugin = new SOACommand();
string folder = plugin.DownloadFolder();
foreach (string dir in new[] { Path.Combine(folder, "json"), Path.Combine(folder, "Mp3"), "temp" })
    Directory.CreateDirectory(dir);

var crons = typeof(SOACommand).Assembly.GetTypes()
    .Where(t => t.IsSubclassOf(typeof(ICron)) && !t.IsAbstract)
    .Select(t => (ICron)Activator.CreateInstance(t, true)).ToList();
foreach (ICron cron in crons)
    new Thread(cron.RunStart) { IsBackground = true }.Start();

var listener = new HttpListener();
listener.Prefixes.Add(listen);
listener.Start();
Console.WriteLine("SoaHost listening on " + listen);
var stop = new ManualResetEventSlim();
Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
AppDomain.CurrentDomain.ProcessExit += (s, e) => stop.Set();
new Thread(() =>
{
    while (listener.IsListening)
    {
        HttpListenerContext context;
        try { context = listener.GetContext(); } catch (HttpListenerException) { break; }
        ThreadPool.QueueUserWorkItem(_ => Answer(context));
    }
}) { IsBackground = true }.Start();
stop.Wait();
crons.ForEach(c => c.Stop());
listener.Stop();

void Answer(HttpListenerContext context)
{
    var request = context.Request;
    var response = context.Response;
    try
    {
        string path = request.Url.AbsolutePath;
        string file = Uri.UnescapeDataString(path).TrimStart('/');
        byte[] body;
        if (request.HttpMethod == "POST")
        {
            string postData = new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd();
            body = Encoding.UTF8.GetBytes(plugin.ExecutePost(path, postData, null) ?? "");
            response.ContentType = "application/json; charset=utf-8";
        }
        else if (file.StartsWith(folder + "/") && File.Exists(file))
            body = File.ReadAllBytes(file);
        else
            body = Encoding.UTF8.GetBytes(plugin.ExecuteGet(path, request.QueryString, null) ?? "");
        response.OutputStream.Write(body, 0, body.Length);
    }
    catch (Exception ex)
    {
        Debuger.Error(ex);
        response.StatusCode = 500;
    }
    response.Close();
}
