// Stand-in for the NativeWebSocket package over System.Net.WebSockets.ClientWebSocket: received messages wait in a queue until DispatchMessageQueue().
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace NativeWebSocket
{
    public enum WebSocketState { Connecting, Open, Closing, Closed }

    public delegate void WebSocketMessageEventHandler(byte[] data);
    public delegate void WebSocketErrorEventHandler(string errorMsg);

    public class WebSocket
    {
        readonly Uri uri;
        readonly ClientWebSocket socket = new ClientWebSocket();
        readonly ConcurrentQueue<Action> queue = new ConcurrentQueue<Action>();
        readonly SemaphoreSlim sending = new SemaphoreSlim(1, 1);

        public event WebSocketMessageEventHandler OnMessage;
        public event WebSocketErrorEventHandler OnError;

        public WebSocket(string url) { uri = new Uri(url); }

        public WebSocketState State => socket.State switch
        {
            System.Net.WebSockets.WebSocketState.Open => WebSocketState.Open,
            System.Net.WebSockets.WebSocketState.Connecting => WebSocketState.Connecting,
            System.Net.WebSockets.WebSocketState.CloseSent or System.Net.WebSockets.WebSocketState.CloseReceived => WebSocketState.Closing,
            System.Net.WebSockets.WebSocketState.None => WebSocketState.Connecting,
            _ => WebSocketState.Closed
        };

        // Like the package's, the task ends when the socket closes. Every event is queued for DispatchMessageQueue.
        public async Task Connect()
        {
            try
            {
                await socket.ConnectAsync(uri, CancellationToken.None).ConfigureAwait(false);
                await Receive().ConfigureAwait(false);
            }
            catch (Exception e)
            {
                queue.Enqueue(() => OnError?.Invoke(e.Message));
            }
        }

        async Task Receive()
        {
            var buffer = new byte[8192];
            while (socket.State == System.Net.WebSockets.WebSocketState.Open)
            {
                using var message = new MemoryStream();
                WebSocketReceiveResult result;
                do
                {
                    result = await socket.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None).ConfigureAwait(false);
                    message.Write(buffer, 0, result.Count);
                } while (!result.EndOfMessage);
                // A close frame ends the loop without any event here, while the NativeWebSocket
                // package raises OnClose, an event this stub does not have.
                if (result.MessageType == WebSocketMessageType.Close) return;
                var data = message.ToArray();
                queue.Enqueue(() => OnMessage?.Invoke(data));
            }
        }

        public async Task SendText(string message)
        {
            if (socket.State != System.Net.WebSockets.WebSocketState.Open) return;
            await sending.WaitAsync().ConfigureAwait(false);
            try { await socket.SendAsync(new ArraySegment<byte>(Encoding.UTF8.GetBytes(message)), WebSocketMessageType.Text, true, CancellationToken.None).ConfigureAwait(false); }
            finally { sending.Release(); }
        }

        public async Task Close()
        {
            if (socket.State == System.Net.WebSockets.WebSocketState.Open)
                await socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None).ConfigureAwait(false);
        }

        public void DispatchMessageQueue()
        {
            while (queue.TryDequeue(out var action)) action();
        }
    }
}
