// Stand-in for the messaging server: its controller (CTRL) and the CFG, INFO, VOICE, voice gateway and SNFS
// components the add-in talks to, each on a FOAM listener of its own (foam_cswrapper's startListen), answering
// every request from a data folder. Data format and start command: README.md, "Messaging server stand-in".
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using foam_cswrapper;

namespace fmsrv
{
    public sealed class Fmsrv : IDisposable
    {
        static readonly string[] InfoKeys = { "CtiPhone", "ToMyPhoneOAD", "CtiOad", "Voicebox", "MwiPhoneNumber", "FaxNumber", "SmsNumber" };
        static readonly string[] VoiceKeys = { "AllowedNumber_1", "AllowedNumber_2", "AllowedNumber_3", "User_Pin", "User_Script", "User_Log_Call",
            "User_EnableCallerNumberReporting", "User_EnableCalendarReporting", "User_MWI", "User_ToMyPhoneNumber", "User_Audio" };
        // status and (where the add-in reads one) error text fields of each component's replies
        static readonly Dictionary<string, string[]> Status = new Dictionary<string, string[]> {
            { "CTRL", new[] { "Result", "ErrText" } }, { "CFG", new[] { "resp" } }, { "SNFS", new[] { "Result" } },
            { "INFO", new[] { "Status" } }, { "VOICE", new[] { "ProcessFoamJob", "Error" } } };

        readonly string data, host;
        readonly TextWriter log;
        readonly object dataLock = new object();
        readonly List<CsFoamConnection> listeners = new List<CsFoamConnection>();
        readonly List<(string name, string kind, ushort port)> comps = new List<(string, string, ushort)>();
        int calls;

        /// <summary>The controller's port (the one asked for, or the one the system chose for port 0).</summary>
        public ushort CtrlPort { get; private set; }

        Fmsrv(string dataDir, string host, TextWriter log)
        {
            data = Path.GetFullPath(dataDir);
            this.host = host;
            this.log = log;
        }

        /// <summary>
        /// Starts the controller on tcp/ctrlPort/host (0: a free port, see CtrlPort) and, each on a free port, CFG,
        /// SNFS and every InfoComp, VoiceComp and VoiceGW named by the sets in config/voiceclient.ini.
        /// </summary>
        public static Fmsrv Start(string dataDir, int ctrlPort = 3216, string host = "127.0.0.1", TextWriter log = null)
        {
            var s = new Fmsrv(dataDir, host, log);
            try
            {
                var names = new List<(string name, string kind)> { ("CFG", "CFG"), ("SNFS", "SNFS") };
                foreach (var set in ReadIni(Path.Combine(s.data, "config", "voiceclient.ini")))
                    foreach (var (key, kind) in new[] { ("InfoComp", "INFO"), ("VoiceComp", "VOICE"), ("VoiceGW", "VOICE") })
                        if (set.Value.TryGetValue(key, out var n) && n != "" && !names.Any(c => c.name == n))
                            names.Add((n, kind));
                foreach (var (name, kind) in names)
                    s.comps.Add((name, kind, s.Listen(0, name, kind)));
                s.CtrlPort = s.Listen(ctrlPort, "CTRL", "CTRL");
            }
            catch
            {
                s.Dispose();
                throw;
            }
            return s;
        }

        ushort Listen(int port, string name, string kind)
        {
            var l = new CsFoamConnection(false);
            if (!l.startListen($"tcp/{port}/{host}", (name, kind), 0, OnConnect))
                throw new InvalidOperationException($"{name}: cannot listen on tcp/{port}/{host}: {CsFec.GetErrorString()}");
            listeners.Add(l);
            return l.Port;
        }

        public void Dispose()
        {
            foreach (var l in listeners)
                l.stopListen();
            listeners.Clear();
        }

        // one call per accepted connection, on a thread of the library, which closes the connection on return
        int OnConnect(string sConn, object oConn, object pArg)
        {
            var con = (CsFoamConnection)oConn;
            var (name, kind) = ((string, string))pArg;
            var req = new CsFoamDataUnit();
            while (con.receiveData(req))
            {
                var rep = new CsFoamDataUnit(true, true);
                string err;
                try
                {
                    lock (dataLock)
                        err = Answer(kind, req, rep);
                }
                catch (Exception e)
                {
                    err = e.Message;
                }
                var f = Status[kind];
                if (kind == "CTRL")
                    rep.setULong(f[0], err == null ? 0U : 1U);
                else
                    rep.setLong(f[0], err == null ? 0 : 1);
                if (err != null && f.Length > 1)
                    rep.setString(f[1], err);
                log?.WriteLine($"{name} {sConn}: {Str(req, "ClientFunction") ?? Str(req, "Command") ?? Str(req, "MsgType") ?? Str(req, "name")}: {err ?? "OK"}");
                con.sendData(ref rep);
                rep.Dispose();
            }
            return 0;
        }

        static string Str(CsFoamDataUnit u, string name)
        {
            int e = 0;
            return u.getString(name, null, ref e, 0);
        }

        /// <summary>Fills the reply; returns null when done, else the error text.</summary>
        string Answer(string kind, CsFoamDataUnit q, CsFoamDataUnit r)
        {
            switch (kind)
            {
                case "CTRL": return Str(q, "MsgType") == "RegListReq" ? RegList(r) : $"unknown MsgType '{Str(q, "MsgType")}'";
                case "CFG": return Config(q, r);
                case "INFO": return Info(q, r);
                case "VOICE": return Voice(q, r);
            }
            return $"no requests on {kind}: its files are served through the snfs library";
        }

        string RegList(CsFoamDataUnit r)
        {
            for (int j = 0; j < comps.Count; j++)
            {
                var u = new CsFoamDataUnit(r.createSubUnit("RegListComp", j));
                u.setString("RegName", comps[j].name);
                if (host != "0.0.0.0")
                    u.setString("RegComputer", host);
                u.setUShort("RegPort", comps[j].port, 0);
                // the client reads the port of info, voice and voice gateway components at index 1 first
                if (comps[j].kind != "CFG" && comps[j].kind != "SNFS")
                    u.setUShort("RegPort", comps[j].port, 1);
            }
            return null;
        }

        string Config(CsFoamDataUnit q, CsFoamDataUnit r)
        {
            int e = 0;
            if (q.getLong("cmd", -1, ref e, 0) != 0)
                return "only cmd 0 (get) is served";
            var file = Path.Combine(data, "config", Str(q, "name") + ".ini");
            if (!File.Exists(file))
                return $"no configuration '{Str(q, "name")}'";
            var d = new CsFoamDataUnit(r.createSubUnit("data"));
            foreach (var set in ReadIni(file))
            {
                var u = set.Key == "" ? d : new CsFoamDataUnit(d.createSubUnit(set.Key));
                foreach (var kv in set.Value)
                    u.setString(kv.Key, kv.Value);
            }
            return null;
        }

        string Info(CsFoamDataUnit q, CsFoamDataUnit r)
        {
            if (Str(q, "MessageType") != "rpcinfo")
                return "MessageType rpcinfo expected";
            switch (Str(q, "Command"))
            {
                case "GetUserId":
                    if (Str(q, "QueryType") != "login")
                        return $"unknown QueryType '{Str(q, "QueryType")}'";
                    var (file, p) = FindUser("Login", Str(q, "QueryString"));
                    if (file == null)
                        return $"unknown login '{Str(q, "QueryString")}'";
                    r.setString("UserId", p["UserId"]);
                    return null;
                case "GetUserInfo":
                    (file, p) = FindUser("UserId", Str(q, "UserId"));
                    if (file == null)
                        return $"unknown UserId '{Str(q, "UserId")}'";
                    foreach (var k in InfoKeys)
                        if (p.TryGetValue(k, out var v))
                            r.setString(k, v);
                    if (p.TryGetValue("MaxSmsParts", out var parts))
                        r.setLong("MaxSmsParts", int.Parse(parts));
                    return null;
                case "GetBaseDocuments":
                    r.setStringArray("Coverpages", Names("coverpages"));
                    r.setStringArray("Letterheads", Names("letterheads"));
                    return null;
            }
            return $"unknown Command '{Str(q, "Command")}'";
        }

        string[] Names(string folder)
        {
            var dir = Path.Combine(data, folder);
            return Directory.Exists(dir) ? Directory.GetFiles(dir).Select(Path.GetFileNameWithoutExtension).OrderBy(n => n).ToArray() : new string[0];
        }

        string Voice(CsFoamDataUnit q, CsFoamDataUnit r)
        {
            if (Str(q, "MessageType") != "MSXVoiceClient" || Str(q, "Function") != "MSXClientCall")
                return "MessageType MSXVoiceClient, Function MSXClientCall expected";
            var (file, p) = FindUser("Voicebox", Str(q, "VoiceAddress"));
            if (file == null)
                return $"unknown VoiceAddress '{Str(q, "VoiceAddress")}'";
            switch (Str(q, "ClientFunction"))
            {
                case "GetMSXUserProps":
                    foreach (var k in VoiceKeys)
                        if (p.TryGetValue(k, out var v))
                            r.setString(k, v);
                    return null;
                case "SetMSXUserProps":
                    // "~D" sets a field blank; fields the request leaves out keep their values
                    WriteKeys(file, VoiceKeys.Where(k => Str(q, k) != null).ToDictionary(k => k, k => Str(q, k) == "~D" ? "" : Str(q, k)));
                    return null;
                case "PlaySingleMessage":
                    var err = Call(q);
                    r.setLong("PlaySingleMessage", err == null ? 0 : 1);
                    r.setLong("Status", err == null ? 0 : 1);
                    return err;
            }
            return $"unknown ClientFunction '{Str(q, "ClientFunction")}'";
        }

        // the phone call: the message file and a record of the call go to outbox/
        string Call(CsFoamDataUnit q)
        {
            int e = 0;
            if (q.getLong("MsgType", 0, ref e, 0) != 2)
                return "MsgType 2 expected";
            if (string.IsNullOrEmpty(Str(q, "PhoneNumber")))
                return "no PhoneNumber";
            var box = Directory.CreateDirectory(Path.Combine(data, "outbox")).FullName;
            var stamp = $"{DateTime.Now:yyyyMMdd-HHmmss}-{Interlocked.Increment(ref calls)}";
            var msg = stamp + "-" + Path.GetFileName(Str(q, "FileName") ?? "message");
            if (!q.getFile("MessageFile", Path.Combine(box, msg), ref e, 0))
                return "no MessageFile";
            int[] t = new[] { "Year", "Month", "Day", "Hour", "Minute" }.Select(n => q.getLong(n, 0, ref e, 0)).ToArray();
            File.WriteAllLines(Path.Combine(box, stamp + ".call"), new[] {
                "PhoneNumber=" + Str(q, "PhoneNumber"),
                "CallerNumber=" + Str(q, "CallerNumber"),
                "EnableCallerNumberReporting=" + (q.getBool("EnableCallerNumberReporting", false, ref e, 0) ? "1" : "0"),
                "VoiceAddress=" + Str(q, "VoiceAddress"),
                "Gateway=" + Str(q, "VoiceConn"),
                $"MessageTime={t[0]:0000}-{t[1]:00}-{t[2]:00} {t[3]:00}:{t[4]:00}",
                $"CallTime={DateTime.Now:yyyy-MM-dd HH:mm:ss}",
                "MessageFile=" + msg });
            return null;
        }

        // users/<name>.ini; Login defaults to the file's name, UserId to the login
        (string file, Dictionary<string, string> p) FindUser(string key, string value)
        {
            var dir = Path.Combine(data, "users");
            foreach (var f in Directory.Exists(dir) ? Directory.GetFiles(dir, "*.ini") : new string[0])
            {
                var p = ReadIni(f)[0].Value;
                if (!p.ContainsKey("Login"))
                    p["Login"] = Path.GetFileNameWithoutExtension(f);
                if (!p.ContainsKey("UserId"))
                    p["UserId"] = p["Login"];
                if (value != null && p.TryGetValue(key, out var v) && v == value)
                    return (f, p);
            }
            return (null, null);
        }

        /// <summary>The sections of an ini-like file in order, the first one ("") holding the lines before any
        /// [section]; lines key=value, blank lines and lines starting with ';' or '#' skipped. No file: no sets.</summary>
        static List<KeyValuePair<string, Dictionary<string, string>>> ReadIni(string file)
        {
            var sets = new List<KeyValuePair<string, Dictionary<string, string>>> { new KeyValuePair<string, Dictionary<string, string>>("", new Dictionary<string, string>()) };
            foreach (var raw in File.Exists(file) ? File.ReadAllLines(file) : new string[0])
            {
                var line = raw.Trim();
                int eq = line.IndexOf('=');
                if (line.StartsWith("[") && line.EndsWith("]"))
                    sets.Add(new KeyValuePair<string, Dictionary<string, string>>(line.Substring(1, line.Length - 2).Trim(), new Dictionary<string, string>()));
                else if (eq > 0 && line[0] != ';' && line[0] != '#')
                    sets[sets.Count - 1].Value[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
            }
            return sets;
        }

        // sets the keys in a key=value file in place, appending the ones it lacks
        static void WriteKeys(string file, Dictionary<string, string> values)
        {
            var left = new Dictionary<string, string>(values);
            var lines = File.ReadAllLines(file).Select(l =>
            {
                int eq = l.IndexOf('=');
                var key = eq > 0 ? l.Substring(0, eq).Trim() : null;
                if (key == null || !left.ContainsKey(key))
                    return l;
                var line = key + "=" + left[key];
                left.Remove(key);
                return line;
            }).ToList();
            lines.AddRange(left.Select(kv => kv.Key + "=" + kv.Value));
            File.WriteAllLines(file, lines);
        }

        /// <summary>fmsrv.exe &lt;data folder&gt; [controller port, default 3216] [host, default 127.0.0.1]</summary>
        static int Main(string[] args)
        {
            if (args.Length < 1 || !Directory.Exists(args[0]))
            {
                Console.Error.WriteLine("usage: fmsrv.exe <data folder> [controller port (3216)] [host (127.0.0.1)]");
                return 2;
            }
            var s = Start(args[0], args.Length > 1 ? int.Parse(args[1]) : 3216, args.Length > 2 ? args[2] : "127.0.0.1", Console.Out);
            Console.WriteLine($"fmsrv: CTRL on tcp/{s.CtrlPort}/{s.host}; " + string.Join(", ", s.comps.Select(c => $"{c.name} ({c.kind}) on {c.port}")));
            Console.WriteLine($"fmsrv: data {s.data}; SNFS export for the snfs stand-in: SNFS_EXPORTS={Path.Combine(s.data, "snfs")}");
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
