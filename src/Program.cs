/*
 * Reads text from the file named by the first argument, or from standard input when there is no
 * argument or no such file, and sends it as the body of a JSON POST to the configured URL. The
 * process exit code is 0 when a response arrives and 1 when the request throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net;
using System.IO;

namespace sendJson
{
    class Program
    {
        static TextReader input = Console.In;
        /// <summary>
        /// When the environment variable is set it overrides the built-in endpoint; otherwise the
        /// null lookup falls back to the default.
        /// </summary>
        static string url = Environment.GetEnvironmentVariable("SENDJSON_URL") ?? "http://192.168.1.107:9000/api/cars";

        static void Main(string[] args) {
            string strJson = string.Empty;
            string currentLine;
            if (args.Any()) {
                var filePath = args[0];
                if (File.Exists(filePath)) {
                    input = File.OpenText(filePath);
                }
            }
            while ((currentLine = input.ReadLine()) != null) {
                // Lines are appended with no separator, so line breaks are dropped from the sent
                // text.
                strJson += currentLine;
            }
            Environment.ExitCode = jsonRequest(args, strJson) ? 0 : 1;
        }

        static async void MainAsync(string[] args, string strJson) {
            using (var client = new HttpClient()) { 
                var values = new List<KeyValuePair<string, string>>();
                // Sends the text as a single URL-encoded form field named json rather than as a
                // raw body.
                values.Add(new KeyValuePair<string, string>("json", strJson));

                var content = new FormUrlEncodedContent(values);

                var response = await client.PostAsync(url, content);

                var responseString = await response.Content.ReadAsStringAsync();
            }
        }

        public static bool jsonRequest(String[] args, string strJson)
        {
            var httpWebRequest = (HttpWebRequest)WebRequest.Create(url);
            httpWebRequest.ContentType = "application/json";
            httpWebRequest.Method = "POST";
            try
            {
                using (var streamWriter = new StreamWriter(httpWebRequest.GetRequestStream()))
                {
                    streamWriter.Write(strJson);
                }

                // GetResponse throws a WebException for error status codes, so those reach the
                // catch and yield false.
                using var httpResponse = (HttpWebResponse)httpWebRequest.GetResponse();

                if (httpResponse != null)
                {
                    return true;
                }
                return false;
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e.Message);
                return false;
            }

        }
    }
}
