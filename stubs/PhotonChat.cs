// Stand-in for Photon Chat (ExitGames.Client.Photon.Chat): a chat server is not rebuilt. Clients
// in this process connect with an app id; a message published to a channel reaches every client
// subscribed to that channel of the same app id, on its next Service call.
using System.Collections.Generic;
using System.Linq;

namespace ExitGames.Client.Photon.Chat {
    public class AuthenticationValues {
        public string UserId;
        public AuthenticationValues(string userId) { UserId = userId; }
    }

    public interface IChatClientListener {
        void OnConnected();
        void OnDisconnected();
        void OnSubscribed(string[] channels, bool[] results);
        void OnGetMessages(string channelName, string[] senders, object[] messages);
    }

    public class ChatClient {
        static readonly List<ChatClient> clients = new List<ChatClient>();
        readonly IChatClientListener listener;
        readonly List<string> channels = new List<string>();
        readonly List<(string channel, string sender, object message)> inbox = new List<(string, string, object)>();
        bool connecting;
        public string AppId { get; private set; }
        public string UserId { get; private set; }
        public bool CanChat { get; private set; }

        public ChatClient(IChatClientListener listener) { this.listener = listener; }

        public bool Connect(string appId, string appVersion, AuthenticationValues auth) {
            AppId = appId;
            UserId = auth.UserId;
            connecting = true;
            return true;
        }
        /// <summary>Delivers what arrived since the last call, as the client's service loop does.</summary>
        public void Service() {
            if (connecting) {
                connecting = false;
                CanChat = true;
                clients.Add(this);
                listener.OnConnected();
            }
            var now = inbox.ToList();
            inbox.Clear();
            foreach (var m in now) listener.OnGetMessages(m.channel, new[] { m.sender }, new[] { m.message });
        }
        public bool Subscribe(string[] names) {
            if (!CanChat) return false;
            channels.AddRange(names.Except(channels));
            listener.OnSubscribed(names, names.Select(n => true).ToArray());
            return true;
        }
        public bool Unsubscribe(string[] names) {
            channels.RemoveAll(names.Contains);
            return true;
        }
        public bool PublishMessage(string channelName, object message) {
            if (!CanChat || !channels.Contains(channelName)) return false;
            foreach (ChatClient c in clients.Where(c => c.AppId == AppId && c.channels.Contains(channelName)))
                c.inbox.Add((channelName, UserId, message));
            return true;
        }
        public void Disconnect() {
            CanChat = false;
            channels.Clear();
            if (clients.Remove(this)) listener.OnDisconnected();
        }
    }
}
