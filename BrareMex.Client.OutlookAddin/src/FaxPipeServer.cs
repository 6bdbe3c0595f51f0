/*
 * Runs a background thread that serves a named pipe, one client per loop pass. Each pass creates a
 * single-instance server stream and waits for a client. It then reads one buffer, decodes it as
 * UTF-16 or the system default encoding, and either hands the text to OnPipeRead or replies "NOT
 * OK". The constructor empties the temp fax folder before the thread starts. The loop ends when
 * Dispose aborts the thread or a handled message is exactly "close". The pipe thread writes
 * m_bUnicodeEncoding, and the reply path and any handler can read it.
 */
using System;
using System.Text;
using System.Threading;
using System.IO;
using System.IO.Pipes;

namespace BrareMex.Client.OutlookAddin
{
    internal class FaxPipeServer : IDisposable
    {
        internal delegate void OnConnectDelegate(object sender, NamedPipeServerStream arg_connectedpipe);
        internal event OnConnectDelegate OnConnect;

        internal delegate void OnPipeReadDelegate(object sender, NamedPipeServerStream arg_connectedpipe, string arg_readtext);
        internal event OnPipeReadDelegate OnPipeRead;

        /// <summary>
        /// Set from the last message that returned bytes. It chooses the encoding of the "NOT OK"
        /// reply. A read of zero bytes leaves the previous value in place.
        /// </summary>
        internal bool m_bUnicodeEncoding = false;

        private string m_sPipeName = null;
        private Thread m_thrPipe = null;

        /// <summary>
        /// Each get creates the work path, then Clientoutl, then tempfax (CreateDirectory does
        /// nothing for a folder that exists) and returns the innermost folder. Callers can write to
        /// it at once.
        /// </summary>
        internal static string TempFaxPath
        {
            get
            {
                string sPath = OMClientAddin_Globals.MyWorkPath;
                Directory.CreateDirectory(sPath);

                string sPathClientOutl = sPath + @"\Clientoutl";
                Directory.CreateDirectory(sPathClientOutl);

                string sPathTemp = sPathClientOutl + @"\tempfax";
                Directory.CreateDirectory(sPathTemp);

                return sPathTemp;
            }
        }

        /// <summary>
        /// Deletes the temp fax folder with its contents and creates it again empty. The folder is
        /// created by the getter just before Delete, so a missing folder is not an error. Any other
        /// failure, such as a file still open, is swallowed and can leave the folder partly
        /// cleaned.
        /// </summary>
        internal static void CleanupTempFax()
        {
            try
            {
                Directory.Delete(TempFaxPath, true);
                Directory.CreateDirectory(TempFaxPath);
            }
            catch
            {
            }
        }



        internal FaxPipeServer(string sPipeName)
        {
            OMClientAddin_Globals.g_log.Log(NSpring.Logging.Level.Info, "Cleanup TempFax Directory");
            // The cleanup runs before the name check, so even a call that throws for an empty name
            // has already emptied the folder.
            CleanupTempFax();

            if (string.IsNullOrEmpty(sPipeName))
                throw new ArgumentNullException("sPipeName", "must not be empty");

            m_sPipeName = sPipeName;
            OMClientAddin_Globals.g_log.Log(NSpring.Logging.Level.Info, string.Format("FaxPipeServer({0}) created", sPipeName));

            // StartPipeServer is static, so it gets this instance as its thread argument. As a
            // background thread it does not keep the process alive.
            m_thrPipe = new Thread(StartPipeServer);
            m_thrPipe.IsBackground = true;
            m_thrPipe.Name = this.GetType().ToString();
            m_thrPipe.Priority = ThreadPriority.AboveNormal;
            m_thrPipe.Start(this);
        }

        ~FaxPipeServer()
        {
            Dispose();
        }

        internal static void StartPipeServer(object arg_pipe)
        {
            if (arg_pipe == null || !(arg_pipe is FaxPipeServer))
                return;

            OMClientAddin_Globals.g_log.Log(NSpring.Logging.Level.Info, "FaxPipeServer: Thread started");

            FaxPipeServer pipe = arg_pipe as FaxPipeServer;

            // The thread tests its own IsAlive, which stays true, so the loop ends only through
            // the "close" break or an abort. The runtime raises ThreadAbortException again at the
            // end of its catch block, so the log line there is the thread's last action.
            while (pipe.m_thrPipe.IsAlive)
            {
                bool bClientConnected = false;
                try
                {
                    // Only one instance is allowed. A second client can connect only after this
                    // pass disposes the stream and the next pass creates a new one.
                    using (NamedPipeServerStream pipeServer = new NamedPipeServerStream(
                                                                pipe.m_sPipeName,
                                                                PipeDirection.InOut,
                                                                1,
                                                                Type.GetType("Mono.Runtime") != null ? PipeTransmissionMode.Byte : PipeTransmissionMode.Message,
                                                                PipeOptions.None))
                    {
                        OMClientAddin_Globals.g_log.Log(NSpring.Logging.Level.Info, "FaxPipeServer: wait for connection");
                        pipeServer.WaitForConnection();
                        bClientConnected = true;
                        OMClientAddin_Globals.g_log.Log(NSpring.Logging.Level.Info, "FaxPipeServer: client connected");

                        if (pipe.OnConnect != null)
                            pipe.OnConnect(pipe, pipeServer);

                        string sTextRead = null;
                        if (pipeServer.CanRead)
                        {
                            // A single Read call, so the text handed on is at most 1256 bytes.
                            byte[] readBuffer = new byte[1256];
                            int iByteRead = pipeServer.Read(readBuffer, 0, readBuffer.Length);

                            if (iByteRead > 0)
                            {
                                if(iByteRead > 1)
                                {
                                    // A zero second byte is taken as UTF-16 little-endian. For
                                    // example, "c\0l\0o\0s\0e\0" has readBuffer[1]==0, while
                                    // single-byte "close" has 'l' there. A one-byte message cannot
                                    // be tested this way and is decoded with the default encoding.
                                    if (readBuffer[1] == 0)
                                    {
                                        pipe.m_bUnicodeEncoding = true;
                                        sTextRead += Encoding.Unicode.GetString(readBuffer, 0, iByteRead);
                                    }
                                    else
                                    {
                                        pipe.m_bUnicodeEncoding = false;
                                        sTextRead += Encoding.Default.GetString(readBuffer, 0, iByteRead);
                                    }
                                }
                                else
                                {
                                    pipe.m_bUnicodeEncoding = false;
                                    sTextRead += Encoding.Default.GetString(readBuffer, 0, iByteRead);
                                }
                            }
                            OMClientAddin_Globals.g_log.Log(NSpring.Logging.Level.Info, "FaxPipeServer: client data read");
                        }
                        // When a handler exists and the text is not empty, the handler owns the
                        // reply on the connected stream. Otherwise the client gets "NOT OK" in the
                        // encoding detected from its message.
                        if (pipe.OnPipeRead != null && !string.IsNullOrEmpty(sTextRead))
                            pipe.OnPipeRead(pipe, pipeServer, sTextRead);
                        else
                        {
                            string sReply = "NOT OK";
                            if (pipeServer.CanWrite)
                            {
                                if(pipe.m_bUnicodeEncoding)
                                    pipeServer.Write(Encoding.Unicode.GetBytes(sReply), 0, Encoding.Unicode.GetByteCount(sReply));
                                else
                                    pipeServer.Write(Encoding.Default.GetBytes(sReply), 0, Encoding.Default.GetByteCount(sReply));
                            }
                        }

                        // Only the exact text "close", which the handler has also received, stops
                        // the server. The break leaves the while loop, skips the drain wait and
                        // disposes the stream on the way out.
                        if (pipe.OnPipeRead != null && !string.IsNullOrEmpty(sTextRead))
                            if (sTextRead == "close")
                                break;

                        OMClientAddin_Globals.g_log.Log(NSpring.Logging.Level.Info, "FaxPipeServer: wait for drain");
                        // Waits until the client has read the reply before disposing closes the
                        // pipe. Mono has no drain (nor message mode): it throws there.
                        if (Type.GetType("Mono.Runtime") == null)
                            pipeServer.WaitForPipeDrain();
                    }
                }
                catch (IOException e)
                {
                    // An IO error after a client connected, for example one that hung up early, is
                    // retried after 0.6 s without logging. Before a connection, such as a failure
                    // creating the pipe, the error is logged and retried after 60 s.
                    if (bClientConnected)
                        Thread.Sleep(600);
                    else
                    {
                        OMClientAddin_Globals.g_log.Log(NSpring.Logging.Level.Exception, string.Format("FaxPipeServer Thread: EXCEPTION {0}", e.Message));
                        Thread.Sleep(60000);
                    }
                }
                catch (ThreadAbortException e)
                {
                    OMClientAddin_Globals.g_log.Log(NSpring.Logging.Level.Exception, string.Format("FaxPipeServer Thread: EXCEPTION {0}", e.Message));
                }
            }
        }

        /// <summary>
        /// Aborts the pipe thread if it is running and drops the reference. The finalizer also
        /// calls this, so it must tolerate a second call, which the null check allows.
        /// </summary>
        public void Dispose()
        {
            try
            {
                if (m_thrPipe != null && m_thrPipe.IsAlive)
                    m_thrPipe.Abort();
            }
            catch
            {
            }

            m_thrPipe = null;
        }
    }
}
