// Stands in for Photon PUN's PhotonPeer: the client's socket to the server stand-in, read by a background thread.
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;

namespace ExitGames.Client.Photon
{
    public class PhotonPeer
    {
        // Codes the reader thread posts about the socket itself.
        protected const byte SocketConnected = 250, ConnectFailed = 251, ConnectionLost = 252;

        private TcpClient client;

        private NetworkStream stream;

        /// <summary>
        /// This stub only stores these four settings and does not use them. Photon's peer uses them
        /// to tune its pings, resend count and disconnect timeout.
        /// </summary>
        public int TimePingInterval { get; set; }

        public int SentCountAllowance { get; set; }

        public int DisconnectTimeout { get; set; }

        public byte QuickResendAttempts { get; set; }

        /// <summary>
        /// sendReliable is ignored here, and every operation goes out over TCP. Photon's peer can
        /// also send an operation unreliably.
        /// </summary>
        public virtual bool OpCustom(byte customOpCode, Dictionary<byte, object> customOpParameters, bool sendReliable)
        {
            return Send(customOpCode, customOpParameters);
        }

        /// <summary>Opens a new socket (dropping the old one); its reader thread posts what arrives to the engine's loop.</summary>
        protected void Open(string address, int port)
        {
            Close();
            var c = new TcpClient { NoDelay = true };
            client = c;
            new Thread(() => Receive(c, address, port)) { IsBackground = true, Name = "Photon client" }.Start();
        }

        protected void Close()
        {
            if (client != null)
            {
                client.Close();
            }
            client = null;
            stream = null;
        }

        protected internal bool Send(byte code, Dictionary<byte, object> parameters)
        {
            if (stream == null)
            {
                return false;
            }
            try
            {
                Protocol.Write(stream, code, parameters);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>Runs on the main loop at the start of a frame; what a dropped socket still sends is ignored.</summary>
        private void Dispatch(TcpClient c, byte code, Dictionary<byte, object> parameters)
        {
            if (c != client)
            {
                return;
            }
            if (code == SocketConnected)
            {
                stream = client.GetStream();
            }
            else if (code == ConnectFailed || code == ConnectionLost)
            {
                Close();
            }
            OnMessage(code, parameters ?? new Dictionary<byte, object>());
        }

        private void Post(TcpClient c, byte code, Dictionary<byte, object> parameters)
        {
            Engine.Post(() => Dispatch(c, code, parameters));
        }

        protected virtual void OnMessage(byte code, Dictionary<byte, object> parameters)
        {
        }

        private void Receive(TcpClient c, string address, int port)
        {
            try
            {
                c.Connect(address, port);
            }
            catch (Exception)
            {
                Post(c, ConnectFailed, null);
                return;
            }
            Post(c, SocketConnected, null);
            try
            {
                NetworkStream s = c.GetStream();
                while (true)
                {
                    byte code;
                    var parameters = Protocol.Read(s, out code);
                    Post(c, code, parameters);
                }
            }
            catch (Exception)
            {
            }
            Post(c, ConnectionLost, null);
        }
    }
}
