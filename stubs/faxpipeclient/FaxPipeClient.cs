// Stand-in for the print-to-fax driver's pipe client: sends one request (its command-line
// arguments joined by ';') over the add-in's pipe FaxOutlAddinPipeServer_<user name> and prints
// the reply ("ThreadOK", or "NOT OK" for an empty request).
using System;
using System.IO;
using System.IO.Pipes;
using System.Runtime.InteropServices;
using System.Text;

namespace FaxPipeClient
{
    public static class PipeClient
    {
        [DllImport("libc")]
        private static extern int shutdown(int fd, int how);

        /// <summary>
        /// Writes the request in one piece as UTF-16LE (the server takes a zero second byte as
        /// such and answers in kind; it reads at most 1256 bytes) and returns the reply.
        /// </summary>
        public static string Send(string sRequest, int iTimeoutMs = 10000)
        {
            using (NamedPipeClientStream pipe = new NamedPipeClientStream(".", "FaxOutlAddinPipeServer_" + Environment.UserName, PipeDirection.InOut))
            {
                pipe.Connect(iTimeoutMs);
                byte[] request = Encoding.Unicode.GetBytes(sRequest);
                pipe.Write(request, 0, request.Length);
                pipe.Flush();
                // Under Mono the pipe is a byte-mode socket: closing its sending half ends the
                // request (an empty one too) as the end of a message does on Windows.
                if (Type.GetType("Mono.Runtime") != null)
                    shutdown((int)pipe.SafePipeHandle.DangerousGetHandle(), 1);
                MemoryStream reply = new MemoryStream();
                pipe.CopyTo(reply);
                return Encoding.Unicode.GetString(reply.ToArray());
            }
        }

        public static int Main(string[] args)
        {
            string sReply = Send(string.Join(";", args));
            Console.WriteLine(sReply);
            return sReply == "ThreadOK" ? 0 : 1;
        }
    }
}
