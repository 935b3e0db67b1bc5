// Stand-in for the game's server: one client's WebSocket, whose messages run as commands of the Game in arrival order.
using System;
using System.IO;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace GameServer
{
	class Session
	{
		readonly Game game;
		readonly WebSocket socket;
		readonly object sending = new object();

		// The signed-in player, and the base it scouted last (the one a battle result is about).
		public string playerId;
		public string targetId;
		public string targetType;

		public Session(Game game, WebSocket socket)
		{
			this.game = game;
			this.socket = socket;
		}

		public async Task Run()
		{
			byte[] buffer = new byte[64 * 1024];
			MemoryStream text = new MemoryStream();
			try {
				while (socket.State == WebSocketState.Open) {
					WebSocketReceiveResult r = await socket.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None);
					if (r.MessageType == WebSocketMessageType.Close) {
						await socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, string.Empty, CancellationToken.None);
						break;
					}
					text.Write(buffer, 0, r.Count);
					if (r.EndOfMessage) {
						string message = Encoding.UTF8.GetString(text.ToArray());
						text.SetLength(0);
						Send(game.Receive(this, message));
					}
				}
			} catch (Exception) {
				// The socket broke or the server stopped.
			}
			game.Left(this);
			socket.Dispose();
		}

		public void Send(string message)
		{
			lock (sending) {
				try {
					socket.SendAsync(new ArraySegment<byte>(Encoding.UTF8.GetBytes(message)), WebSocketMessageType.Text, true, CancellationToken.None).Wait();
				} catch (Exception) {
					// The client has gone; its session ends with the receive loop.
				}
			}
		}

		public void Close()
		{
			lock (sending) {
				try {
					socket.CloseOutputAsync(WebSocketCloseStatus.EndpointUnavailable, string.Empty, CancellationToken.None).Wait(1000);
				} catch (Exception) {
				}
			}
		}
	}
}
