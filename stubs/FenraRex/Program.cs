// Stand-in for the FenraRex update web service, which cannot be had. It serves a SOAP 1.1
// endpoint at /FenraRex.asmx with the six operations that AutoUpdateClient's proxy calls,
// answered from the data file fenrarex.xml, and the update files it names at /files/NAME.
// Start: dotnet run --project stubs/FenraRex -- --urls http://127.0.0.1:PORT
using System;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Xml.Linq;
using System.Xml.Serialization;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using SoapCore;

namespace FenraRex
{
    [XmlType(Namespace = FenraRexService.Ns)]
    public class ProgramInfo
    {
        public int UpdPeriod { get; set; }
        public int Id { get; set; }
        public string Name { get; set; }
        public string FullName { get; set; }
    }

    [XmlType(Namespace = FenraRexService.Ns)]
    [XmlInclude(typeof(AppInfo))]
    public class AppBase
    {
        public string Name { get; set; }
        public string Link { get; set; }
        public string Monit { get; set; }
        public string Description { get; set; }
    }

    [XmlType(Namespace = FenraRexService.Ns)]
    public class AppInfo : AppBase
    {
        public string[] Versions { get; set; }
        public bool IsCritical { get; set; }
        public string Updateurl { get; set; }
    }

    [XmlType(Namespace = FenraRexService.Ns)]
    public class MarketingInfo
    {
        public int[] Programs { get; set; }
        public int Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string Link { get; set; }
    }

    [ServiceContract(Namespace = FenraRexService.Ns)]
    public interface IFenraRex
    {
        [OperationContract(Action = FenraRexService.Ns + "GetProgramInfo")]
        ProgramInfo GetProgramInfo(string name);
        [OperationContract(Action = FenraRexService.Ns + "GetNewestVersion")]
        AppBase GetNewestVersion(string name, string version);
        [OperationContract(Action = FenraRexService.Ns + "GetUpdateInfo")]
        AppInfo GetUpdateInfo(string name, string version);
        [OperationContract(Action = FenraRexService.Ns + "IsCriticalPatchAvailable")]
        bool IsCriticalPatchAvailable(string name, string version);
        [OperationContract(Action = FenraRexService.Ns + "IsRecomendedPatchAvailable")]
        bool IsRecomendedPatchAvailable(string name, string version);
        [OperationContract(Action = FenraRexService.Ns + "GetMarketingInfo")]
        MarketingInfo[] GetMarketingInfo(int[] progid, int last);
    }

    public class FenraRexService : IFenraRex
    {
        public const string Ns = "http://tempuri.org/";
        public static readonly string DataDir = AppContext.BaseDirectory;

        private readonly HttpRequest _request;

        public FenraRexService(IHttpContextAccessor http)
        {
            _request = http.HttpContext.Request;
        }

        private static XElement Data()
        {
            return XDocument.Load(Path.Combine(DataDir, "fenrarex.xml")).Root;
        }

        private static XElement FindProgram(string name)
        {
            return Data().Elements("Program").FirstOrDefault(p => (string)p.Attribute("Name") == name);
        }

        // The program's entries of one kind above version, oldest first.
        private static XElement[] Above(string name, string kind, string version)
        {
            XElement program = FindProgram(name);
            if (program == null)
                return new XElement[0];
            Version current = Version.Parse(version);
            return program.Elements(kind).Where(e => Version.Parse((string)e.Attribute("Version")) > current)
                .OrderBy(e => Version.Parse((string)e.Attribute("Version"))).ToArray();
        }

        private static T Fill<T>(T app, XElement e) where T : AppBase
        {
            app.Name = (string)e.Attribute("Version");
            app.Link = (string)e.Attribute("Link");
            app.Monit = (string)e.Attribute("Monit");
            app.Description = (string)e.Attribute("Description");
            return app;
        }

        public ProgramInfo GetProgramInfo(string name)
        {
            XElement p = FindProgram(name);
            if (p == null)
                return null;
            return new ProgramInfo { Id = (int)p.Attribute("Id"), Name = name, FullName = (string)p.Attribute("FullName"), UpdPeriod = (int)p.Attribute("UpdPeriod") };
        }

        public AppBase GetNewestVersion(string name, string version)
        {
            XElement newest = Above(name, "NewVersion", version).LastOrDefault();
            return newest == null ? null : Fill(new AppBase(), newest);
        }

        public AppInfo GetUpdateInfo(string name, string version)
        {
            XElement[] updates = Above(name, "Update", version);
            if (updates.Length == 0)
                return null;
            XElement newest = updates.Last();
            AppInfo info = Fill(new AppInfo(), newest);
            info.Versions = updates.Select(u => (string)u.Attribute("Version")).ToArray();
            info.IsCritical = updates.Any(u => (bool)u.Attribute("Critical"));
            info.Updateurl = $"{_request.Scheme}://{_request.Host}/files/{(string)newest.Attribute("File")}";
            return info;
        }

        public bool IsCriticalPatchAvailable(string name, string version)
        {
            return Above(name, "Update", version).Any(u => (bool)u.Attribute("Critical"));
        }

        public bool IsRecomendedPatchAvailable(string name, string version)
        {
            return Above(name, "Update", version).Any(u => !(bool)u.Attribute("Critical"));
        }

        public MarketingInfo[] GetMarketingInfo(int[] progid, int last)
        {
            return Data().Elements("Marketing")
                .Select(m => new MarketingInfo
                {
                    Id = (int)m.Attribute("Id"),
                    Programs = ((string)m.Attribute("Programs")).Split(' ').Select(int.Parse).ToArray(),
                    Name = (string)m.Attribute("Name"),
                    Description = (string)m.Attribute("Description"),
                    Link = (string)m.Attribute("Link")
                })
                .Where(m => m.Id > last && m.Programs.Intersect(progid ?? new int[0]).Any()).ToArray();
        }
    }

    public static class Program
    {
        public static void Main(string[] args)
        {
            WebApplicationBuilder builder = WebApplication.CreateBuilder(args);
            builder.Services.AddHttpContextAccessor();
            builder.Services.AddSoapCore();
            builder.Services.AddScoped<FenraRexService>();
            WebApplication app = builder.Build();
            ((IApplicationBuilder)app).UseSoapEndpoint<FenraRexService>("/FenraRex.asmx", new SoapEncoderOptions(), SoapSerializer.XmlSerializer);
            app.MapGet("/files/{file}", (string file) =>
            {
                string path = Path.Combine(FenraRexService.DataDir, "files", Path.GetFileName(file));
                return File.Exists(path) ? Results.File(path, "application/octet-stream") : Results.NotFound();
            });
            app.Run();
        }
    }
}
