// Stand-in for the web hosts that serve NFT media and marketplace JSON: a static file server bound
// to a loopback address, serving one folder. Run: dotnet run --project stubs/MediaHost -- FOLDER [URL]
using Microsoft.Extensions.FileProviders;

public static class MediaHost
{
    /// <summary>Serves folder at url (port 0 picks a free port) until the app is stopped.</summary>
    public static WebApplication Start(string folder, string url = "http://127.0.0.1:0")
    {
        var builder = WebApplication.CreateSlimBuilder();
        builder.Logging.ClearProviders();
        builder.WebHost.UseUrls(url);
        var app = builder.Build();
        var files = new FileServerOptions { FileProvider = new PhysicalFileProvider(Path.GetFullPath(folder)) };
        files.StaticFileOptions.ServeUnknownFileTypes = true;
        app.UseFileServer(files);
        app.StartAsync().GetAwaiter().GetResult();
        return app;
    }

    /// <summary>The address the host listens on, ending in '/'.</summary>
    public static string Address(this WebApplication app) => app.Urls.First().TrimEnd('/') + "/";

    public static void Main(string[] args)
    {
        var app = Start(args[0], args.Length > 1 ? args[1] : "http://127.0.0.1:8765");
        Console.WriteLine($"Serving {args[0]} at {app.Address()}");
        app.WaitForShutdown();
    }
}
