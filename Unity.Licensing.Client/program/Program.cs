/*
 * Start of part 007: reads settings.json, refuses to start when the licensing configuration is not
 * valid, creates the services and the eight controllers and serves them over part 003's named pipe
 * (on Linux the socket /tmp/CoreFxPipe_<pipeName>): one POST route per request type, the JSON body
 * to its controller and the controller's Response back as JSON.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using log4net;
using log4net.Config;
using LicensingStandIns;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Connections;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Unity.AspNetCore.NamedPipeSupport;
using Unity.Licensing.Client.Communication.Controllers;
using Unity.Licensing.Client.Communication;
using Unity.Licensing.Client.Configuration;
using Unity.Licensing.Client.Services;
using Unity.Licensing.Client.Services.LicenseActivation;
using Unity.Licensing.Client.Services.Licensing;
using Unity.Licensing.Client.Services.Package;
using Unity.Licensing.EntitlementContext;
using Unity.Licensing.EntitlementContext.SystemInfo;
using Unity.Licensing.EntitlementResolver.Package.Xml;
using Unity.Licensing.EntitlementResolver.Xml;
using Unity.Licensing.Infrastructure.FileSystem;
using Unity.Licensing.Ipc;
using Unity.Licensing.Ipc.Messages;

namespace Unity.Licensing.Client
{
    /// <summary>
    /// The whole file is read and parsed once, in the constructor, as one JSON object whose
    /// top-level properties are the keys; any value kind is accepted.
    /// </summary>
    public class JsonServicesConfiguration : IServicesConfiguration
    {
        private readonly Dictionary<string, JsonElement> m_Values;

        public JsonServicesConfiguration(string path)
        {
            m_Values = JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(path));
        }

        public bool TryGetConfiguration(string key, out string value)
        {
            // ToString gives a string value without its quotes and other kinds as text: "useLsd":
            // true becomes "True", which bool.TryParse in ClientContextConfiguration reads as
            // true.
            value = m_Values.TryGetValue(key, out var element) ? element.ToString() : null;
            return value != null;
        }
    }

    public static class Program
    {
        public static int Main(string[] args)
        {
            // The settings path is the first argument if given, otherwise settings.json in the
            // application's folder.
            var settings = new JsonServicesConfiguration(args.Length > 0 ? args[0] : Path.Combine(AppContext.BaseDirectory, "settings.json"));
            var app = Build(settings);
            if (app == null)
            {
                // Exit code 1 when the configuration is not valid; 0 once Run returns after the
                // host stops.
                return 1;
            }
            app.Run();
            return 0;
        }

        /// <summary>
        /// Returns null when the configuration is not valid; otherwise an application that has all
        /// routes mapped but is not yet running. Every service is created once here and shared by
        /// the controllers that take it.
        /// </summary>
        public static WebApplication Build(IServicesConfiguration settings)
        {
            var configuration = new LicensingServiceConfiguration(settings);
            if (!configuration.IsValid)
            {
                Console.Error.WriteLine(LicensingServiceConfiguration.InvalidErrorMessage);
                return null;
            }
            settings.TryGetConfiguration("pipeName", out var pipeName);

            // Sets up log4net for this assembly's repository, the one AuditService's "Audit"
            // logger is taken from.
            BasicConfigurator.Configure(LogManager.GetRepository(typeof(Program).Assembly));
            var certificateStore = new CertificateStoreStandIn();
            var systemInfo = new MachineSystemInfo();
            var machineContext = new MachineContextProvider(systemInfo);
            var licensingService = new GenesisLicensingService(new LicenseServerStandIn(), new FileSystem(), machineContext, systemInfo, certificateStore);
            var resolverProvider = new EntitlementResolverProvider(certificateStore, machineContext);
            // Startup goes on whatever this returns.
            resolverProvider.TryUpdateResolver(out _);
            var orchestrator = new LicensingOrchestrator(licensingService, resolverProvider);
            var packageEnforcer = new PackageEnforcer(new PackagesXmlReader(new UlfLicenseXmlSchemaValidator(certificateStore.UnityPublicCertificate)));
            // One context for the whole process, shared by every controller that takes it, so what
            // a handshake stores is seen by all later requests.
            var pipeContext = new PipeContext();
            var controllers = new IController[]
            {
                new HandshakeController(pipeContext, orchestrator, machineContext),
                new EntitlementsController(pipeContext, resolverProvider, machineContext, packageEnforcer),
                new GetSeatsController(licensingService, pipeContext, resolverProvider, machineContext),
                new ManualLicenseActivationController(new ManualLicenseActivationService(licensingService)),
                new ReturnEntitlementGroupController(orchestrator, licensingService, resolverProvider),
                new ReturnLicenseController(pipeContext, orchestrator, settings),
                new ULFActivationController(licensingService, orchestrator),
                new UpdateLicenseController(pipeContext, orchestrator),
            };

            var builder = WebApplication.CreateBuilder();
            var endpoint = new NamedPipeEndpoint(pipeName);
            // Replaces Kestrel's listener factory with the named pipe one, and the Listen call
            // below binds Kestrel to the same endpoint object.
            builder.Services.AddSingleton<IConnectionListenerFactory>(sp =>
                new NamedPipeListenerFactory(sp.GetRequiredService<ILoggerFactory>(), endpoint, new NamedPipeListenerOptions()));
            builder.WebHost.ConfigureKestrel(options => options.Listen(endpoint));
            var app = builder.Build();
            foreach (var controller in controllers)
            {
                // Each iteration captures its own controller, so every route calls the controller
                // it was mapped for; the route is the request type's name without "Request", such
                // as /ULFActivation.
                app.MapPost(controller.Route, async (HttpContext http) =>
                {
                    Response response;
                    try
                    {
                        // The body is deserialized into the controller's request type, which
                        // Handle then casts to.
                        response = controller.Handle(await http.Request.ReadFromJsonAsync(controller.RequestType));
                    }
                    catch (ApiException e)
                    {
                        // An ApiException becomes a plain Response with its code and message; any
                        // other exception is not caught here.
                        response = new Response { ResponseCode = e.Code, ResponseStatus = e.Message };
                    }
                    // Serializing by the runtime type writes the derived fields, such as
                    // HandshakeResponse.SessionId, and not only the two of Response.
                    await http.Response.WriteAsJsonAsync(response, response.GetType());
                });
            }
            return app;
        }
    }
}
