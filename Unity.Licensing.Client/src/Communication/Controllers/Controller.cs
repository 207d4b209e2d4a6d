/*
 * The base of every controller: it handles one request type and answers with a Response. The
 * non-generic side lets a host route a request by its type: the route is the request type's name
 * without "Request" (HandshakeRequest is served at /Handshake).
 */
using System;
using Unity.Licensing.Ipc.Messages;

namespace Unity.Licensing.Client.Communication.Controllers
{
    public interface IController
    {
        string Route { get; }

        Type RequestType { get; }

        Response Handle(object request);
    }

    public abstract class Controller<TRequest> : IController
    {
        public string Route
        {
            get
            {
                var name = typeof(TRequest).Name;
                return "/" + (name.EndsWith("Request") ? name.Substring(0, name.Length - "Request".Length) : name);
            }
        }

        public Type RequestType => typeof(TRequest);

        public Response Handle(object request) => HandleRequest((TRequest)request);

        public abstract Response HandleRequest(TRequest request);
    }
}
