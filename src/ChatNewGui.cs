using UnityEngine;
using UnityEngine.UI;
using ExitGames.Client.Photon.Chat;

/// <summary>
/// The level's chat on the lasting "CanvasChat" object, over Photon Chat. gameManager enables it
/// with the map's or race room's channel and the mode's app id; the pause opens it.
/// </summary>
public class ChatNewGui : MonoBehaviour, IChatClientListener {

	public GameObject chat_panel;
	public Text chat_text;
	public InputField chat_input;

	private ChatClient chatClient;
	private string channel;

	void Awake() {
		DontDestroyOnLoad(gameObject);
	}

	void Update() {
		if(chatClient != null)
			chatClient.Service();
	}

	public void EnableChat(string channelName, string appId) {
		DisableChat();
		channel = channelName;
		chat_text.text = string.Empty;
		chatClient = new ChatClient(this);
		chatClient.Connect(appId, "1.0", new AuthenticationValues(Globals.nickname));
	}

	public void DisableChat() {
		if(chatClient != null)
			chatClient.Disconnect();
		chatClient = null;
		closeChat();
	}

	public void openChat() {
		chat_panel.SetActive(true);
	}

	public void closeChat() {
		chat_panel.SetActive(false);
	}

	/// <summary>Sends the typed line to the channel (the send button).</summary>
	public void sendMessage() {
		if(chatClient != null && chat_input.text.Length > 0) {
			chatClient.PublishMessage(channel, chat_input.text);
			chat_input.text = string.Empty;
		}
	}

	public void OnConnected() {
		chatClient.Subscribe(new string[] { channel });
	}

	public void OnDisconnected() {
	}

	public void OnSubscribed(string[] channels, bool[] results) {
	}

	public void OnGetMessages(string channelName, string[] senders, object[] messages) {
		for(int i = 0; i < senders.Length; i++)
			chat_text.text += senders[i] + ": " + messages[i] + "\n";
	}
}
