// Stand-in for the game server and the update server: answers GET or POST of a path with the file at that path
// under a folder (query string ignored), honours Range (206), and answers 404 when there is no file.
using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;

public class FileServer
{
    HttpListener m_listener;
    string m_folder;

    /// <summary>Each request served, as "METHOD /path status".</summary>
    public event Action<string> served;

    public void Start(string folder, int port)
    {
        m_folder = Path.GetFullPath(folder);
        m_listener = new HttpListener();
        m_listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        m_listener.Start();
        Task.Run(Listen);
    }

    public void Stop()
    {
        m_listener.Close();
    }

    async Task Listen()
    {
        while (m_listener.IsListening)
        {
            HttpListenerContext context;
            try { context = await m_listener.GetContextAsync(); }
            catch (Exception) { return; }
            _ = Task.Run(() => Answer(context));
        }
    }

    void Answer(HttpListenerContext context)
    {
        HttpListenerResponse rsp = context.Response;
        try
        {
            Respond(context.Request, rsp);
            rsp.Close();
        }
        catch (Exception) { rsp.Abort(); }
    }

    void Respond(HttpListenerRequest request, HttpListenerResponse rsp)
    {
        string path = Path.GetFullPath(Path.Combine(m_folder, request.Url.AbsolutePath.TrimStart('/')));
        byte[] data = path.StartsWith(m_folder) && File.Exists(path) ? File.ReadAllBytes(path) : null;
        long start = 0, end = data == null ? -1 : data.Length - 1;
        string range = request.Headers["Range"];
        rsp.StatusCode = data == null ? 404 : 200;
        if (data != null && range != null && range.StartsWith("bytes="))
        {
            string[] bounds = range.Substring(6).Split('-');
            start = long.Parse(bounds[0]);
            if (bounds[1] != "") end = Math.Min(end, long.Parse(bounds[1]));
            rsp.StatusCode = start > end ? 416 : 206;
            rsp.Headers["Content-Range"] = start > end ? "bytes */" + data.Length : "bytes " + start + "-" + end + "/" + data.Length;
        }
        served?.Invoke(request.HttpMethod + " " + request.Url.AbsolutePath + " " + rsp.StatusCode);
        if (rsp.StatusCode < 300)
        {
            rsp.ContentLength64 = end - start + 1;
            rsp.OutputStream.Write(data, (int)start, (int)(end - start + 1));
        }
    }
}
