/*
 * Serves trace output over TCP on the loopback address, so local clients on the given port get
 * each traced line as UTF-8 text ending in CRLF. Every line is also kept in memory. Each newly
 * accepted client gets the welcome text, then all kept lines, and then joins the live list. The
 * accept callback re-arms itself, and it and WriteLine both lock _clients, so replay and live
 * writes don't interleave for one client.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Windows.Forms;

namespace BRADEDEX {

	//====================================================================================================================
	//====================================================================================================================
	//===
	//=== NetworkTraceListener
	//===
	//====================================================================================================================
	//====================================================================================================================

	internal class NetworkTraceListener : TraceListener {
		// --------------------------------------------------------------------------------
		private TcpListener _listener;
		/// <summary>
		/// Live connections that WriteLine sends to; access is guarded by locking this list itself.
		/// </summary>
		private List<TcpClient> _clients = new List<TcpClient>();
		/// <summary>
		/// Every line written since the last ClearMessages, replayed to each new client; nothing
		/// else empties it.
		/// </summary>
		private List<string> _messages = new List<string>();
		private string _s_welcome;
		// --------------------------------------------------------------------------------

		public NetworkTraceListener(int port, string welcomemessage) {
			_s_welcome = welcomemessage;
			_listener = new TcpListener (System.Net.IPAddress.Loopback, port);
			_listener.Start ();
			// Only one accept is pending at a time; _receiveCallback starts the next one.
			_listener.BeginAcceptTcpClient (_receiveCallback, _listener);
		}

		// --------------------------------------------------------------------------------

		private void _receiveCallback (IAsyncResult ar) {
			TcpClient client = null;
			try { 
				client = _listener.EndAcceptTcpClient (ar);
				client.Client.Send (Encoding.UTF8.GetBytes (_s_welcome + "\r\n"));
				lock (_clients) {
				for (int i = 0; i < _messages.Count; i++) {
					if (client.Client.Connected == false) {
						client.Close ();
						_listener.BeginAcceptTcpClient (_receiveCallback, _listener);
						return; } // disconnected client
					client.Client.Send (Encoding.UTF8.GetBytes (_messages[i] + "\r\n"));
				}
				_clients.Add (client);
				}
			} catch {
				if (client != null)
					client.Close ();
			}
			try { 
				_listener.BeginAcceptTcpClient (_receiveCallback, _listener);
			} catch {
			}
		}
		// --------------------------------------------------------------------------------

		public void ClearMessages () {
			_messages.Clear ();
		}

		// --------------------------------------------------------------------------------

		public override void Close () {
			base.Close ();
			foreach (var c in _clients) {
				c.Close ();
			}
			_clients.Clear ();
			_listener.Stop ();
			_listener.Server.Close ();
			_listener = null;
		}

		// --------------------------------------------------------------------------------

		public override void Write (string message) {
			// Each Write call is sent as a full line, so partial writes arrive on separate lines.
			WriteLine (message);
		}

		// --------------------------------------------------------------------------------

		public override void WriteLine (string message) {
			lock (_clients) {
			// A client found disconnected, or whose Send throws, is closed and removed, and i is
			// stepped back so the element shifted into its slot is not skipped.
			for (int i = 0; i < _clients.Count; i++) {
				try { 
					if (_clients[i].Client.Connected == false) {
						_clients[i].Close ();
						_clients.RemoveAt (i);
						i--;
						continue;
					} _clients[i].Client.Send (Encoding.UTF8.GetBytes (message + "\r\n"));
				} catch { 
					_clients[i].Close ();
					_clients.RemoveAt (i);
					i--;
				}
			}
			// The line is stored even when no client is connected, so later clients still receive
			// it.
			_messages.Add (message);
			}
		}

		// --------------------------------------------------------------------------------
	}
}
