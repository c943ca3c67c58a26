// Stand-in for the race web service, for the tests and the example only: it keeps link sessions,
// ring links and strike-offs in memory and answers from a JSON data file of clubs, fanciers,
// flights and races. Start: mono RaceService.exe <port> <api key> <data file>
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

class RaceService
{
    // Dates stay the text that was sent, so replies echo them as they came.
    static readonly JsonSerializerSettings text = new JsonSerializerSettings { DateParseHandling = DateParseHandling.None };
    static JObject data;
    static readonly Dictionary<string, JToken> sessions = new Dictionary<string, JToken>();
    static readonly Dictionary<string, JObject> links = new Dictionary<string, JObject>();
    static readonly List<JObject> strikeOffs = new List<JObject>();

    static void Main(string[] args)
    {
        data = JsonConvert.DeserializeObject<JObject>(File.ReadAllText(args[2]), text);
        var listener = new HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:" + args[0] + "/");
        listener.Start();
        Console.WriteLine("RaceService listening on http://127.0.0.1:" + args[0] + "/");
        while (true)
        {
            HttpListenerContext context = listener.GetContext();
            HttpListenerRequest request = context.Request;
            int status = 200;
            JToken reply;
            try
            {
                string body = new StreamReader(request.InputStream).ReadToEnd();
                if (request.Headers["X-API-KEY"] != args[1])
                    reply = Result(new JObject(), status = 401, "wrong API key");
                else
                    reply = Handle(request.HttpMethod, request.Url.AbsolutePath, request.QueryString, JsonConvert.DeserializeObject<JToken>(body, text))
                        ?? Result(new JObject(), status = 404, "no such call");
            }
            catch (Exception ex)
            {
                reply = Result(new JObject(), status = 400, ex.Message);
            }
            byte[] bytes = Encoding.UTF8.GetBytes(reply.ToString(Formatting.None));
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }
    }

    static JToken Handle(string method, string path, NameValueCollection query, JToken body)
    {
        string clubId = query["clubId"];
        switch (method + " " + path)
        {
            case "GET /clubs": return new JObject { ["clubs"] = data["clubs"] };
            case "GET /fanciers": return new JObject { ["fanciers"] = Of("fanciers", clubId) };
            case "GET /flights": return new JObject { ["flights"] = Of("flights", clubId) };
            case "GET /races": return Result(new JObject { ["races"] = Of("races", clubId) }, 0, "");
            case "GET /pigeons":
                return Result(new JObject { ["pigeons"] = new JArray(links.Values.Where(p => (string)p["fancierLicense"] == query["fancierLicense"])) }, 0, "");
            case "POST /linkSession":
                JToken fancier = Of("fanciers", (string)body["clubId"]).FirstOrDefault(f => (string)f["license"] == (string)body["fancierLicense"]);
                if (fancier == null)
                    return Result(new JObject(), 1, "no fancier " + body["fancierLicense"] + " in club " + body["clubId"]);
                string sessionId = Guid.NewGuid().ToString("N");
                sessions[sessionId] = fancier;
                return Result(new JObject { ["sessionId"] = sessionId, ["fancier"] = fancier }, 0, "");
            case "PUT /linkBulk":
                bool club = Of("clubs", (string)body["clubId"]).Any();
                return new JArray(body["pigeons"].Select(p => club ? Link(null, p, body["requestCreatedAtMASDateTime"])
                    : Result(new JObject { ["recNum"] = p["recNum"] }, 1, "no club " + body["clubId"])));
            case "POST /strikeOff":
                return StrikeOff(body);
        }
        if (method == "PUT" && path.StartsWith("/link/"))
        {
            JToken owner;
            string sessionId = path.Substring("/link/".Length);
            if (!sessions.TryGetValue(sessionId, out owner))
                return Result(new JObject { ["sessionId"] = sessionId, ["recNum"] = body["recNum"] }, 1, "no session " + sessionId);
            JObject reply = Link(owner, body, body["requestCreatedAtMASDateTime"]);
            reply["sessionId"] = sessionId;
            return reply;
        }
        return null;
    }

    // Rows of a data list, only those of the club when a club id is given.
    static JArray Of(string list, string clubId)
    {
        return new JArray(data[list].Where(r => clubId == null || (string)r["clubId"] == clubId));
    }

    static JObject Result(JObject reply, int errorCode, string errorMessage)
    {
        reply["errorCode"] = errorCode;
        reply["errorMessage"] = errorMessage;
        return reply;
    }

    // Links an electronic ring to a fed band, unless the ring is linked to another fed band.
    static JObject Link(JToken owner, JToken pigeon, JToken dateTime)
    {
        var reply = new JObject { ["recNum"] = pigeon["recNum"] };
        string elBand = (string)pigeon["elBand"];
        JObject linked;
        if (links.TryGetValue(elBand, out linked) && (string)linked["fedBand"] != (string)pigeon["fedBand"])
            return Result(reply, 2, "electronic ring " + elBand + " is linked to " + linked["fedBand"]);
        links[elBand] = new JObject
        {
            ["fancierLicense"] = owner == null ? null : owner["license"],
            ["dateTime"] = dateTime,
            ["fedBand"] = pigeon["fedBand"],
            ["elBand"] = elBand,
            ["uid"] = pigeon["uid"]
        };
        return Result(reply, 0, "");
    }

    static JObject StrikeOff(JToken body)
    {
        JToken timer = body["timerRec"];
        if (!Of("races", (string)timer["clubId"]).Any(r => (string)r["raceId"] == (string)timer["raceId"]))
            return Result(new JObject(), 3, "no race " + timer["raceId"] + " in club " + timer["clubId"]);
        JToken unlinked = body["pigeons"].FirstOrDefault(p => !links.ContainsKey((string)p["elBand"]));
        if (unlinked != null)
            return Result(new JObject(), 4, "electronic ring " + unlinked["elBand"] + " is not linked");
        strikeOffs.Add((JObject)body);
        return Result(new JObject { ["pigeons"] = body["pigeons"] }, 0, "");
    }
}
