// Stand-in for the LORLENO monitoring service, a server that can't be had here. Started as
// `mono LorlenoServer.exe PORT`, it listens on 127.0.0.1:PORT, answers every call the agent makes
// and the installer's environment list and creation, keeps per environment what it is sent, and
// prints one line per request: method, path, item count.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LorlenoServer
{
    internal static class Program
    {
        private static readonly Dictionary<string, Environment> Environments = new Dictionary<string, Environment>();

        private static void Main(string[] args)
        {
            var listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{args[0]}/");
            listener.Start();
            Console.WriteLine($"listening on 127.0.0.1:{args[0]}");
            while (true)
            {
                var context = listener.GetContext();
                try
                {
                    Handle(context);
                }
                catch (Exception e)
                {
                    Console.WriteLine($"{context.Request.HttpMethod} {context.Request.Url.AbsolutePath} failed: {e.Message}");
                    context.Response.StatusCode = 500;
                }

                context.Response.Close();
            }
        }

        /// <summary>
        /// Paths: api/environments/{id}/ then nodes/{type} (GET), nodes, stats, bts/nodes,
        /// bts/topology or bts/messages (POST).
        /// </summary>
        private static void Handle(HttpListenerContext context)
        {
            var request = context.Request;
            var segments = request.Url.AbsolutePath.Trim('/').Split('/');
            if (request.Headers["Authorization"] != null && string.Join("/", segments) == "api/environments")
            {
                HandleEnvironments(context);
                return;
            }

            if (request.Headers["Authorization"] == null || segments.Length < 4 || segments[0] != "api" || segments[1] != "environments")
            {
                Reply(context, 401, null, 0);
                return;
            }

            var environment = GetEnvironment(segments[2]);
            var resource = string.Join("/", segments.Skip(3));
            var body = request.HasEntityBody ? JToken.Parse(new StreamReader(request.InputStream).ReadToEnd()) : null;
            var items = body as JArray ?? new JArray();
            lock (environment)
            {
                switch (request.HttpMethod + " " + (segments[3] == "nodes" && segments.Length == 5 ? "nodes/{type}" : resource))
                {
                    case "GET nodes/{type}":
                        var parts = request.QueryString.AllKeys.ToDictionary(k => k, k => request.QueryString[k]);
                        environment.Nodes.TryGetValue(Key(segments[4], parts), out var node);
                        Reply(context, node == null ? 404 : 200, node, node == null ? 0 : 1);
                        return;
                    case "POST nodes":
                    case "POST bts/topology":
                        var nodes = resource == "nodes" ? items : new JArray(items.SelectMany(i => i["Nodes"] ?? new JArray()));
                        foreach (var sent in nodes)
                        {
                            Keep(environment, (JObject)sent);
                        }

                        environment.Links.AddRange(items.SelectMany(i => i["Links"] ?? new JArray()));
                        Reply(context, 200, null, nodes.Count);
                        return;
                    case "POST stats":
                        environment.StatPoints.AddRange(items);
                        Reply(context, 200, null, items.Count);
                        return;
                    case "POST bts/messages":
                        environment.Messages.AddRange(items);
                        Reply(context, 200, null, items.Count);
                        return;
                    case "POST bts/nodes":
                        var changed = new JArray(items.Where(info => Changed(environment, (JObject)info)).Select(info => info["NodeRef"]));
                        Reply(context, 200, changed, items.Count);
                        return;
                }
            }

            Reply(context, 404, null, 0);
        }

        /// <summary>
        /// The installer's api/environments: GET lists the environments created here, POST creates
        /// one from its model and answers the model with its new Id.
        /// </summary>
        private static void HandleEnvironments(HttpListenerContext context)
        {
            lock (Environments)
            {
                if (context.Request.HttpMethod == "POST")
                {
                    var model = JObject.Parse(new StreamReader(context.Request.InputStream).ReadToEnd());
                    var id = Guid.NewGuid().ToString();
                    model["Id"] = id;
                    Environments[id] = new Environment { Model = model };
                    Reply(context, 200, model, 1);
                    return;
                }

                var models = Environments.Values.Where(e => e.Model != null).Select(e => e.Model).ToArray();
                Reply(context, 200, new JArray(models), models.Length);
            }
        }

        /// <summary>
        /// A node is kept under its reference; a topology node without a status keeps the status the
        /// service already has for it.
        /// </summary>
        private static void Keep(Environment environment, JObject node)
        {
            var key = Key(node["NodeRef"]);
            if (environment.Nodes.TryGetValue(key, out var kept) && node["Status"]?.Type == JTokenType.Null)
            {
                node["Status"] = kept["Status"];
            }

            environment.Nodes[key] = node;
        }

        /// <summary>
        /// True for a node the service does not know, or whose modification time or reported
        /// status differs from what it keeps.
        /// </summary>
        private static bool Changed(Environment environment, JObject info)
        {
            if (!environment.Nodes.TryGetValue(Key(info["NodeRef"]), out var kept))
            {
                return true;
            }

            var status = (string)info["Status"];
            return (DateTimeOffset)info["ModificationTime"] != (DateTimeOffset)kept["ModificationTime"]
                || status != null && status != (string)kept["Status"];
        }

        private static string Key(JToken nodeRef)
        {
            return Key((string)nodeRef["NodeType"], ((JObject)nodeRef["Parts"]).Properties().ToDictionary(p => p.Name, p => (string)p.Value));
        }

        private static string Key(string type, Dictionary<string, string> parts)
        {
            return type + "?" + string.Join("&", parts.OrderBy(p => p.Key).Select(p => p.Key + "=" + p.Value.ToLowerInvariant()));
        }

        private static Environment GetEnvironment(string id)
        {
            lock (Environments)
            {
                if (!Environments.TryGetValue(id, out var environment))
                {
                    Environments[id] = environment = new Environment();
                }

                return environment;
            }
        }

        private static void Reply(HttpListenerContext context, int status, JToken body, int count)
        {
            Console.WriteLine($"{context.Request.HttpMethod} {context.Request.Url.PathAndQuery} {count}");
            context.Response.StatusCode = status;
            var bytes = Encoding.UTF8.GetBytes(body?.ToString(Formatting.None) ?? "");
            context.Response.ContentType = "application/json";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
        }

        private class Environment
        {
            public readonly Dictionary<string, JObject> Nodes = new Dictionary<string, JObject>();
            public readonly List<JToken> Links = new List<JToken>();
            public readonly List<JToken> StatPoints = new List<JToken>();
            public readonly List<JToken> Messages = new List<JToken>();
            public JObject Model;
        }
    }
}
