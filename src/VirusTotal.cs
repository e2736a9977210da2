/*
 * Submits a file to the VirusTotal API and fetches its report. Scan uploads the file with the API
 * key in the query string and returns the scan_id from the reply, which GetResults posts back with
 * the key to get the report's JSON text.
 */
using System;
using System.Net;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Text;
using System.Windows.Forms;

namespace WindowsFormsApplication1
{
    public class VirusTotal
    {
        public string APIKey;

        /// <summary>
        /// Endpoint names are appended directly, so an override URL must end with a slash.
        /// </summary>
        private static string api = Environment.GetEnvironmentVariable("VIRUSTOTAL_API") ?? "https://www.virustotal.com/api/";
        private string scan = api + "scan_file.json";
        private string results = api + "get_file_report.json";

        public VirusTotal(string apiKey)
        {
            ServicePointManager.Expect100Continue = false;
            APIKey = apiKey;
        }

        public string Scan(string file)
        {
            NameValueCollection qscollection = new NameValueCollection();
            qscollection.Add("key", APIKey);

            WebClient client = new WebClient()
            {
                QueryString = qscollection,
                Headers = { { "Content-type", "binary/octet-stream" } }
            };
            Byte[] data = client.UploadFile(scan, "POST", file);
            string responsestring = Encoding.UTF8.GetString(data);
            Dictionary<string, string> myResults = ParseJSON(responsestring);

            if (myResults.ContainsKey("scan_id"))
            {
                return myResults["scan_id"];
            }
            // Returned when the reply has no scan_id.
            return "NO";
        }

        public string GetResults(string id)
        {
            // The id is also copied to the clipboard.
            Clipboard.SetText(id);
            string postdata = String.Format("resource={0}&key={1}", id, APIKey);
            WebClient client = new WebClient() { Encoding = Encoding.UTF8 };
            string result = client.UploadString(results, "POST", postdata);
            ParseJSON(result);

            return result;

        }

        //Quick and dirty JSON parsing (only last level is supported)
        private Dictionary<string, string> ParseJSON(string json)
        {
            Dictionary<string, string> dict = new Dictionary<string, string>();
            // Quotes and brackets are removed first, so every value is flat text.
            json = json.Replace("\"", null).Replace("[", null).Replace("]", null);
            // The outer braces are cut off and the rest is split on commas; {"scan_id":"a1","n":1}
            // yields scan_id→a1 and n→1.
            foreach (string kvp in json.Substring(1, json.Length - 2).Split(','))
            {
                string[] pair = kvp.Split(new[] { ':' }, 2);
                // Splitting at the first colon keeps colons inside values, a part without a colon
                // throws here, and duplicate keys keep the last value.
                dict[pair[0]] = pair[1];
            }
            return dict;
        }
    }
}
