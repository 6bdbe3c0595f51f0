/*
 * Tests the connection layer and file handling of the FOAM wrapper against a listener in the same
 * process. The server from startListen runs Answer on each accepted connection. The client sends
 * data units and checks the replies, a timeout, a break and a disconnect. When a server-side loop
 * ends, its error text comes back to the test through the BlockingCollection passed as the
 * listener argument. Further tests write units to files and read them back, and check the init
 * calls and the error codes for refused and invalid destinations; CsFec.GetErrorString is always
 * read right after the call that failed.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Sockets;
using foam_cswrapper;
using Xunit;

namespace BrareMex.Tests.Foam
{
    public class FoamConnectionTests
    {
        /// <summary>
        /// Each call gives a fresh, unique temp directory; every caller deletes it recursively in a
        /// finally block.
        /// </summary>
        static string NewDir()
        {
            string dir = Path.Combine(Path.GetTempPath(), "foamtest-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        // OnConnect of the test server: answers each request with Result = Req + 1 and sends a "Voice"
        // file member back as it came, until the receive fails; then reports why to the test.
        static int Answer(string sConn, object oConn, object arg)
        {
            // oConn is the connection for the accepted peer, and arg is the BlockingCollection
            // handed to startListen.
            var con = (CsFoamConnection)oConn;
            var req = new CsFoamDataUnit();
            int rc = 0;
            // One unique temp path is reused for every Voice file on this connection and deleted
            // once the loop ends.
            string tmp = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            // receiveData turns false when the peer breaks or closes the connection, and the loop
            // then reports the reason to the test.
            while (con.receiveData(req))
            {
                var rsp = new CsFoamDataUnit(true, true);
                // An absent Req reads as the default 0, so an empty request gets Result 1, which
                // the second connection relies on.
                rsp.setULong("Result", (uint)req.getLong("Req", 0, ref rc) + 1);
                rsp.setString("Peer", sConn);
                // Voice is present only in the request the test sends with i == 1, so only that
                // reply carries the file back.
                if (req.getFile("Voice", tmp, ref rc))
                    rsp.setFile("Voice", tmp);
                con.sendData(ref rsp);
            }
            File.Delete(tmp);
            ((BlockingCollection<string>)arg).Add(CsFec.GetErrorString());
            return 0;
        }

        [Fact]
        public void ClientAndServerCarrySeveralRequestsOnOneConnection()
        {
            var ends = new BlockingCollection<string>();
            var server = new CsFoamConnection(false);
            // Port 0 in the type/port/address destination lets the listener take a free port,
            // which the test reads back from server.Port.
            Assert.True(server.startListen("tcp/0/127.0.0.1", ends, 0, Answer));
            Assert.NotEqual(0, server.Port);
            Assert.Equal("127.0.0.1", server.IpAddress);
            string dest = "tcp/" + server.Port + "/127.0.0.1", dir = NewDir();
            try
            {
                var client = new CsFoamConnection(dest);
                Assert.True(client.isOk());
                Assert.Equal("127.0.0.1", client.IpAddress);
                // 3 << 20 bytes (3 MiB) of seeded random data go only with the second request; the
                // echoed file must match it byte for byte.
                var voice = new byte[3 << 20];
                new Random(1).NextBytes(voice);
                int rc = 0;
                for (int i = 0; i < 3; i++)
                {
                    var req = new CsFoamDataUnit(true, true);
                    req.setLong("Req", i);
                    if (i == 1)
                        req.setBin("Voice", voice);
                    Assert.True(client.sendData(ref req));
                    var rsp = new CsFoamDataUnit(true, true);
                    Assert.True(client.receiveDataTimeout(ref rsp, 10));
                    Assert.Equal((uint)i + 1, rsp.getULong("Result", 0, ref rc));
                    // Peer is the server's name for this connection, which must match the client's
                    // own port on the loopback address.
                    Assert.Equal("tcp/" + client.Port + "/127.0.0.1", rsp.getString("Peer", null, ref rc));
                    Assert.Equal(i == 1, rsp.getFile("Voice", Path.Combine(dir, "voice"), ref rc));
                }
                Assert.Equal(voice, File.ReadAllBytes(Path.Combine(dir, "voice")));

                // Nothing more has been sent, so this short wait must time out, leave the unit
                // empty and set FecFoamTimeout with the text "timeout".
                var none = new CsFoamDataUnit(true, true);
                Assert.False(client.receiveDataTimeout(ref none, 1));
                Assert.False(none.isData());
                string text = null;
                Assert.Equal(CsFec.FecErr.FecFoamTimeout, CsFec.GetErrorString(ref text).code);
                Assert.Equal("timeout", text);
                // The break ends the server loop for this connection; TryTake waits up to 10000 ms
                // for its reason.
                Assert.True(client.clientBreak());
                Assert.True(ends.TryTake(out text, 10000));
                Assert.Equal("break requested by peer", text);
                Assert.True(client.disconnectFromServer());
                Assert.False(client.isOk());

                // This connection is built with true and connected explicitly, with a 2000 ms
                // limit, instead of through the destination constructor.
                var second = new CsFoamConnection(true);
                Assert.True(second.connectToServer(dest, 2000));
                var one = new CsFoamDataUnit(true, true);
                Assert.True(second.sendData(ref one) && second.receiveData(one));
                Assert.Equal(1u, one.getULong("Result", 0, ref rc));
                Assert.True(second.disconnectFromServer());
                Assert.True(ends.TryTake(out text, 10000));
                Assert.Equal("connection closed", text);
            }
            finally
            {
                // stopListen runs in finally, so the listener is released even when an assertion
                // fails.
                Assert.True(server.stopListen());
                Directory.Delete(dir, true);
            }
            // Once the listener has stopped, connecting to the same destination fails.
            Assert.False(new CsFoamConnection(dest).isOk());
        }

        [Fact]
        public void FilesAndFileConnections()
        {
            string dir = NewDir();
            try
            {
                // The 256 bytes hold each byte value 0 to 255 once, so the copy to out.wav is
                // checked for every value.
                var bytes = new byte[256];
                for (int i = 0; i < bytes.Length; i++)
                    bytes[i] = (byte)i;
                File.WriteAllBytes(Path.Combine(dir, "in.wav"), bytes);
                var u = new CsFoamDataUnit(true, true);
                int rc = 0;
                Assert.True(u.setFile("MessageFile", Path.Combine(dir, "in.wav")));
                // A missing source file makes setFile fail with FecAnsiErr and the system's own
                // message.
                Assert.False(u.setFile("Missing", Path.Combine(dir, "missing.wav")));
                string text = null;
                Assert.Equal(CsFec.FecErr.FecAnsiErr, CsFec.GetErrorString(ref text).code);
                Assert.Equal("No such file or directory", text);
                u.setString("Name", "in.wav");
                Assert.True(u.getFile("MessageFile", Path.Combine(dir, "out.wav"), ref rc));
                Assert.Equal(bytes, File.ReadAllBytes(Path.Combine(dir, "out.wav")));

                string file = Path.Combine(dir, "unit.foam");
                // After writing the same file twice, reading it back still yields exactly u's Foam
                // dump.
                Assert.True(u.writeData(file) && u.writeData(file));
                var back = new CsFoamDataUnit(true, true);
                Assert.True(back.readData(file));
                Assert.Equal(u.DumpBuf(FOAMTOSTRING_MODE.Foam), back.DumpBuf(FOAMTOSTRING_MODE.Foam));
                Assert.False(back.readData(Path.Combine(dir, "missing.foam")));

                // The write mode is global, so it is reset to Foam in finally; otherwise later
                // writes in other tests would produce JSON.
                CsFoamInit.SetWriteMode(FOAM_WRITE_MODE.FoamWriteModeJson);
                try
                {
                    Assert.True(u.writeData(file));
                }
                finally
                {
                    CsFoamInit.SetWriteMode(FOAM_WRITE_MODE.FoamWriteModeFoam);
                }
                Assert.Equal(u.DumpBuf(FOAMTOSTRING_MODE.Json) + "\n", File.ReadAllText(file));
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void InitAndErrorCodes()
        {
            // Init is called twice and both calls succeed. The code it returns is the
            // ESOCK_FLG_DOT_CONS value, which is not a FecErr value.
            Assert.True(CsFoamInit.SetEnv(null));
            string err;
            int code = -1;
            Assert.True(CsFoamInit.Init(out err, ref code) && CsFoamInit.Init(out err, ref code));
            Assert.Equal((int)FOAM_SOCKET_ERRORS.ESOCK_FLG_DOT_CONS, code);
            Assert.False(Enum.IsDefined(typeof(CsFec.FecErr), code));
            Assert.True(CsFoamInit.ReInit(out err, ref code) && CsFoamInit.UseSnfs(out err, ref code));

            // A listener bound to port 0 and stopped at once yields a port with nothing listening,
            // so the connection is refused.
            var free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            Assert.False(new CsFoamConnection("tcp/" + port + "/127.0.0.1").isOk());
            string text = null;
            Assert.Equal(CsFec.FecErr.FecNetworkError, CsFec.GetErrorString(ref text).code);
            Assert.Equal("network error", text);
            // The argument-free overload returns the detailed text, which contains "refused",
            // while the ref overload gives the code and the short text.
            Assert.Contains("refused", CsFec.GetErrorString());
            // udp is rejected as a connection type, with FecFoamInvConnType.
            Assert.False(new CsFoamConnection("udp/1/127.0.0.1").isOk());
            Assert.Equal(CsFec.FecErr.FecFoamInvConnType, CsFec.GetErrorString(ref text).code);
        }
    }
}
