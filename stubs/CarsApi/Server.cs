// Stand-in for the cars API server that sendJson posts to: keeps each JSON body POSTed to /api/cars.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text.Json;
using System.Threading;

namespace CarsApi
{
    public class Server
    {
        public readonly List<string> Cars = new List<string>();
        readonly HttpListener listener = new HttpListener();

        public Server(string prefix) {
            listener.Prefixes.Add(prefix);
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        void Serve() {
            while (true) {
                var context = listener.GetContext();
                var response = context.Response;
                response.StatusCode = 404;
                if (context.Request.HttpMethod == "POST" && context.Request.Url.AbsolutePath == "/api/cars") {
                    var body = new StreamReader(context.Request.InputStream).ReadToEnd();
                    try {
                        JsonDocument.Parse(body).Dispose();
                        Cars.Add(body);
                        Console.WriteLine(body);
                        response.StatusCode = 201;
                    } catch (JsonException) {
                        response.StatusCode = 400;
                    }
                }
                response.Close();
            }
        }

        static void Main(string[] args) {
            new Server(args.Length > 0 ? args[0] : "http://127.0.0.1:9000/");
            Console.WriteLine("Cars API stand-in running; press Enter to stop.");
            Console.ReadLine();
        }
    }
}
