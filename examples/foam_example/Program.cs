// Example for foam_cswrapper: builds a unit, sends it to a listener in the same program and prints
// what the listener received and the answer the client got.
using System;
using System.Threading;
using foam_cswrapper;

namespace FoamExample
{
    static class Program
    {
        static readonly ManualResetEvent done = new ManualResetEvent(false);

        // Called by the library for each accepted connection: answers every unit until the client leaves.
        static int OnConnect(string sConn, object oConn, object arg)
        {
            var con = (CsFoamConnection)oConn;
            var req = new CsFoamDataUnit();
            int rc = 0;
            while (con.receiveData(req))
            {
                Console.WriteLine("listener received from " + sConn + ":\n" + req.DumpBuf(FOAMTOSTRING_MODE.Default));
                var rsp = new CsFoamDataUnit(true, true);
                rsp.setULong("Result", 0);
                rsp.setString("Text", "hello " + req.getString("User", "?", ref rc));
                con.sendData(ref rsp);
            }
            done.Set();
            return 0;
        }

        static int Main()
        {
            var server = new CsFoamConnection(false);
            if (!server.startListen("tcp/0/127.0.0.1", OnConnect))
            {
                Console.WriteLine("listen failed: " + CsFec.GetErrorString());
                return 1;
            }
            var client = new CsFoamConnection("tcp/" + server.Port + "/127.0.0.1");
            var req = new CsFoamDataUnit(true, true);
            req.setString("User", "alice");
            req.setStringArray("Numbers", new[] { "+4930123", "+4930456" });
            new CsFoamDataUnit(req.createSubUnit("Options")).setLong("Priority", 2);
            var rsp = new CsFoamDataUnit(true, true);
            if (!client.sendData(ref req) || !client.receiveDataTimeout(ref rsp, 10))
            {
                Console.WriteLine("exchange failed: " + CsFec.GetErrorString());
                return 1;
            }
            Console.WriteLine("client got the answer:\n" + rsp.DumpBuf(FOAMTOSTRING_MODE.Default));
            client.disconnectFromServer();
            done.WaitOne(10000);
            server.stopListen();
            return 0;
        }
    }
}
