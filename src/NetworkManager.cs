/*
 * Keeps one client connection to the game server. NetworkManager owns the sequence numbers, the
 * reconnect and ping timers, and a table of listeners for each message type.
 * WebSocketMessageTransport frames messages into binary packets and moves them over a WebSocket.
 * Socket events only fill queues or set flags, and NetworkManager.Update drives the transport's
 * Update, which reports opens and closes and feeds each queued packet to OnMessage. OnMessage
 * checks the sequence number, deserializes the JSON payload by type, updates Session or Match
 * state for some types and then calls listeners. SendMessage stamps the next send number and
 * queues a packet, which is sent by the next transport Update or SendBuffer call.
 */
using UnityEngine;

using System.Collections.Concurrent;
using System.IO;
using System.Text;
using Newtonsoft.Json;

/// <summary>
/// The link NetworkManager talks through. Connect always creates a WebSocketMessageTransport and
/// calls SetNetworkManager before the transport's Connect, because the transport reads the manager
/// while connecting and in Update.
/// </summary>
interface IMessageTransport {
	void SetNetworkManager(NetworkManager networkManager);
	void Connect();
	void Disconnect();
	void Update();
	/// <summary>
	/// msn is the message sequence number, type is the message code, data is the JSON text and
	/// binaryData is an optional extra block.
	/// </summary>
	void Write(int msn, byte type, string data, byte[] binaryData);
	void SendBuffer();
}

public class NetworkManager : MonoBehaviour  {
	/// <summary>
	/// Set by the first instance to wake; any later instance destroys its own GameObject in Awake.
	/// </summary>
	public static NetworkManager Instance;
	public GameObject DebugHostWarning;
    public bool DebugHost=false;
	/// <summary>
	/// Seconds between pings sent by Update; each ping also arms a 5 second reply timeout.
	/// </summary>
	public static float PING_DELAY=20.0f;
	/// <summary>
	/// Minimum seconds between automatic reconnect attempts while no transport exists.
	/// </summary>
	public static float RECONNECT_DELAY=1.0f;

	private IMessageTransport messageTransport;
	
	/// <summary>
	/// Indexed by message type code. Each slot holds a multicast delegate, or null when no listener
	/// is registered for that type.
	/// </summary>
	private NetworkCallback []listeners;
	/// <summary>
	/// Size of type_names and listeners, so a type code must be below 128 to have a name or
	/// listeners.
	/// </summary>
	public static int MAX_TYPES=128;
	/// <summary>
	/// Goes out with each queued message and is incremented after it; Connect resets it to zero.
	/// </summary>
	private int send_message_sequence_number;
	/// <summary>
	/// Next sequence number expected from the server. Any gap or repeat makes OnMessage disable the
	/// manager.
	/// </summary>
	private int recv_message_sequence_number;
	/// <summary>
	/// True from Connect until Disconnect or OnDisconnect. While it is set, Update's reconnect
	/// branch starts no second connection.
	/// </summary>
	private bool connecting;
	private string []type_names;
	/// <summary>
	/// When true, Update stops driving the connection and SendMessage drops messages. It is set by
	/// Disconnect, by a sequence error and after too many failed connects.
	/// </summary>
	private bool disabled=false;
	
	/// <summary>
	/// Times in seconds on the Time.realtimeSinceStartup clock. A pingTimeout of zero means no ping
	/// reply is awaited.
	/// </summary>
	private float nextSendPing=0.0f, nextReconnectAttempt=0.0f, pingTimeout=0.0f;
	private Main main;
	private bool loggedIn;
	/// <summary>
	/// Written by SetLoginError; read and cleared in Update.
	/// </summary>
	private string loginError;
	/// <summary>
	/// Counts Connect calls since the last OnConnect; Update gives up once it exceeds 4.
	/// </summary>
	private int connectionAttempts;


	/// <summary>
	/// Keeps a single NetworkManager: the first one initializes, and any later one destroys its own
	/// GameObject.
	/// </summary>
	void Awake() { 
		if (Instance==null) {
			Instance=this;
			Initialize();
		} else {
			Destroy(gameObject);
		}
	}

	/// <summary>
	/// Recreates the listener and name tables, so any listeners added before this call are lost. It
	/// fills type_names so that logs show names instead of codes. DebugHostWarning must be
	/// assigned, because it is used without a null check.
	/// </summary>
	public void Initialize() { 
		Debug.Log("NetworkManager.Initialize");
		DebugHostWarning.SetActive(DebugHost);
		Instance=this;
		main=Main.Instance;
		type_names=new string[MAX_TYPES];
		listeners=new NetworkCallback[MAX_TYPES];
		disabled=false;
		loginError=null;
		type_names[CricketMessage.LOGIN]="LOGIN";
		type_names[CricketMessage.LOGIN_RESULT]="LOGIN_RESULT";
		type_names[CricketMessage.SESSION_CREATE]="SESSION_CREATE";
		type_names[CricketMessage.SESSION_CREATE_SUCCESS]="SESSION_CREATE_SUCCESS";
		type_names[CricketMessage.SESSION_RESUME]="SESSION_RESUME";
		type_names[CricketMessage.SESSION_RESUME_RESULT]="SESSION_RESUME_RESULT";
		type_names[CricketMessage.SESSION_DESTROY]="SESSION_DESTROY";
		type_names[CricketMessage.CREATE_USER]="CREATE_USER";
		type_names[CricketMessage.CREATE_USER_SUCCESS]="CREATE_USER_SUCCESS";
		type_names[CricketMessage.CREATE_USER_FAIL]="CREATE_USER_FAIL";
		type_names[CricketMessage.SESSION_INFO]="SESSION_INFO";
		type_names[CricketMessage.GAME_CREATE]="GAME_CREATE";
		type_names[CricketMessage.GAME_CREATE_RESULT]="GAME_CREATE_RESULT";
		type_names[CricketMessage.PING]="PING";
		type_names[CricketMessage.LOAD_SQUAD]="LOAD_SQUAD";
		type_names[CricketMessage.UPDATE_TEAM]="UPDATE_TEAM";
		type_names[CricketMessage.USE_POWER_UP]="USE_POWER_UP";
		type_names[CricketMessage.REWARD]="REWARD";
		type_names[CricketMessage.MATCH_CREATE]="MATCH_CREATE";
		type_names[CricketMessage.MATCH_CREATE_SUCCESS]="MATCH_CREATE_SUCCESS";
		type_names[CricketMessage.MATCH_STATE]="MATCH_STATE";
		type_names[CricketMessage.MATCH_FORFEIT]="MATCH_FORFEIT";
        type_names[CricketMessage.MATCH_END]="MATCH_END";
		type_names[CricketMessage.MATCH_RESUME]="MATCH_RESUME";
		type_names[CricketMessage.MATCH_AUTO_REQUEST]="MATCH_AUTO_REQUEST";
		type_names[CricketMessage.MATCH_AUTO_RESPONSE]="MATCH_AUTO_RESPONSE";
		type_names[CricketMessage.NEXT_FIXTURE]="NEXT_FIXTURE";
		type_names[CricketMessage.NEXT_SEASON]="NEXT_SEASON";
		type_names[CricketMessage.NEXT_SEASON_RESULT]="NEXT_SEASON_RESULT";
		type_names[CricketMessage.COIN_TOSS_CALL]="COIN_TOSS_CALL";
		type_names[CricketMessage.COIN_TOSS_RESULT]="COIN_TOSS_RESULT";
		type_names[CricketMessage.COIN_TOSS_CHOICE]="COIN_TOSS_CHOICE";
		type_names[CricketMessage.INNINGS_START]="INNINGS_START";
		type_names[CricketMessage.CRICKETER_IMAGE]="CRICKETER_IMAGE";
		type_names[CricketMessage.OVER_START]="OVER_START";
		type_names[CricketMessage.INNINGS_END]="INNINGS_END";
		type_names[CricketMessage.DELIVERY_END]="DELIVERY_END";
		type_names[CricketMessage.BOWL]="BOWL";
		type_names[CricketMessage.DELIVERY]="DELIVERY";
		type_names[CricketMessage.DELIVERY_START]="DELIVERY_START";
		type_names[CricketMessage.BATTER_READY]="BATTER_READY";
		type_names[CricketMessage.MATCH_READY]="MATCH_READY";
		type_names[CricketMessage.OVER_END]="OVER_END";
		type_names[CricketMessage.COMMENTARY]="COMMENTARY";
		type_names[CricketMessage.SUPER_OVER]="SUPER_OVER";
		type_names[CricketMessage.IN_APP_PURCHASE]="IN_APP_PURCHASE";
		type_names[CricketMessage.IN_APP_PURCHASE_RESULT]="IN_APP_PURCHASE_RESULT";
		type_names[CricketMessage.GAME_DATA]="GAME_DATA";
        type_names[CricketMessage.COSTS]="COSTS";
        type_names[CricketMessage.UPGRADE_SKILL]="UPGRADE_SKILL";
        type_names[CricketMessage.CRICKETER_UPDATE_NAME]="CRICKETER_UPDATE_NAME";
        type_names[CricketMessage.STATISTICS_MATCH]="STATISTICS_MATCH";
        type_names[CricketMessage.NOTIFICATION_PERMISSION]="NOTIFICATION_PERMISSION";
        type_names[CricketMessage.FOCUS]="FOCUS";
	}
	
	/// <summary>
	/// Starts a new transport unless one is already opening. Note that disabled is cleared even
	/// when it returns early.
	/// </summary>
	public void Connect() {
		disabled=false;
		
		if (connecting) return;
		
		connecting=true;
		
		// Both counters restart at zero for each new socket, so OnMessage requires the first
		// incoming msn on it to be 0.
		send_message_sequence_number=0;
		recv_message_sequence_number=0;
		loginError=null;
		disabled=false;
		// A zero nextSendPing makes the next Update with a transport send a ping at once.
		nextSendPing=0.0f;
		pingTimeout=0.0f;
		
		messageTransport = new WebSocketMessageTransport();
		// The manager is attached before Connect, since the transport reads DebugHost from it
		// while choosing the address.
		messageTransport.SetNetworkManager(this);
		messageTransport.Connect();
		// This count is reset only in OnConnect, so five Connect calls without an open socket make
		// Update stop retrying.
		connectionAttempts++;
	}
	
	public bool IsLoggedIn() {
		return loggedIn;
	}
	
	/// <summary>
	/// A deliberate close. Setting disabled keeps Update from reconnecting, and the transport is
	/// detached from this manager before it is closed.
	/// </summary>
	public void Disconnect() {
		messageTransport.SetNetworkManager(null);
		messageTransport.Disconnect();
		loggedIn=false;
		disabled=true;
		messageTransport=null;
		connecting=false;
	}
	
	public void RemoveListeners() {
		Debug.Log("NetworkManager.RemoveListeners");
		listeners=new NetworkCallback[MAX_TYPES];	// Pre-set to null
	}
	/// <summary>
	/// Listeners are multicast delegates combined per type. Adding the same callback twice makes it
	/// run twice, and removing one takes off its last occurrence.
	/// </summary>
	public void RemoveListener(byte type, NetworkCallback callback) {
		listeners[type]-=callback;
	}
	public void AddListener(byte type, NetworkCallback callback) {
		listeners[type]+=callback;
	}
	
	/// <summary>
	/// Update turns the stored error into a failed LOGIN_RESULT callback on its next run.
	/// </summary>
	public void SetLoginError(string error) {
		Debug.Log($"NetworkManager: LoginError=[{error}]");
		loginError=error;
	}
	
	/// <summary>
	/// Runs each frame. With no transport it only tries to reconnect, at most once per
	/// RECONNECT_DELAY. With a transport it pumps it and keeps the ping cycle going.
	/// </summary>
	public void Update() {
		// Simulate wifi disconnect (test life support)
		if (main.NetworkHang) {
			if (messageTransport!=null) OnDisconnect("simulated disconnect");
			return;
		}
	
		float time;
		
		// A pending login error is handed to the LOGIN_RESULT listener once, then cleared.
		if (loginError!=null) {
			LoginResultMessage m=new LoginResultMessage();
			m.result=false;
			m.reason=loginError;
			HandleCallback(m);		// Send LOGIN_RESULT callback
			loginError=null;
		}
			
		// This check comes after the login error, so a failed login still reaches listeners while
		// the manager is disabled.
		if (disabled || main.IsFatalException()) return;
			
		time=Time.realtimeSinceStartup;

		// Example: with RECONNECT_DELAY 1.0 and time 10.3, Connect runs now and the next attempt
		// waits until after 11.3.
		if (messageTransport==null) {	// Not connected
			if (!connecting && time>nextReconnectAttempt) {
				// The count only grows through Connect and is cleared by OnConnect. This therefore
				// fires after five consecutive attempts, just when a sixth would start.
				if (connectionAttempts>4) {
					disabled=true;
					main.TriggerException("Can't connect to server");
					return;
				}
				nextReconnectAttempt=time+RECONNECT_DELAY;
				Debug.Log("RECONNECT: "+connectionAttempts);
				Connect();
			}
			return;
		} else messageTransport.Update();	// Connected
		
		// Send ping
		if (time>nextSendPing) {
			nextSendPing=time+PING_DELAY;
			pingTimeout=time+5.0f;	// 5 seconds
			SendMessage(new PingMessage());
		}
		
		// Ping timeout
		if (pingTimeout>0.0f && time>pingTimeout) {
			OnDisconnect("Ping timeout");
			pingTimeout=0.0f;
		}
	}
	
	/// <summary>
	/// Sends queued packets now instead of waiting for the next Update; does nothing without a
	/// transport.
	/// </summary>
	public void SendBuffer() {
		messageTransport?.SendBuffer();
	}
	
	/// <summary>
	/// Unlike Disconnect, this leaves disabled unset, so Update treats it as a lost connection and
	/// reconnects once nextReconnectAttempt has passed.
	/// </summary>
	public void OnDisconnect(string reason) {
		Debug.Log($"NetworkManager: disconnected. {reason}");
		messageTransport.Disconnect();
		messageTransport=null;
		connecting=false;
		loggedIn=false;
		
	}

	/// <summary>
	/// Called from the transport's Update once the socket opens. It asks the server to resume the
	/// session saved under the session_id preference and sends the app version with it.
	/// </summary>
	public void OnConnect() {
		Debug.Log("NetworkManager: OnConnect");
		SessionResumeMessage message=new SessionResumeMessage();
		message.sessionId=PlayerPrefs.GetString("session_id");
		message.appVersion=Main.Instance.GetApplicationVersion();
		SendMessage(message);
		// A successful open resets the failure count behind Update's retry limit.
		connectionAttempts=0;
	}

	/// <summary>
	/// Called by the transport for each received packet, in arrival order. If the sequence number
	/// is not the expected one, the manager is disabled and a fatal error is raised instead of
	/// processing the message.
	/// </summary>
	public void OnMessage(int msn, byte type, string str, int dataLength, byte []data) {
		// Simulate wifi disconnect (test life support)
		if (main.NetworkHang) return;

		Debug.Log($"RECV: type=[{type_names[type]}] msg=[{msn}] payload=[{str}] dataLength=[{dataLength}]");

		// Example: expecting 7 and receiving 9 logs skipped=[2]; receiving 6 logs skipped=[-1].
		if (msn!=recv_message_sequence_number) {
			disabled=true;
			Debug.Log($"SOCKET: OUT OF SEQUENCE: skipped=[{msn-recv_message_sequence_number}]");
			main.TriggerException("Problem with server messages");
			return;
		}

		recv_message_sequence_number=msn+1;

		// Fetched once for all cases. Types that touch session or session.Match need these to
		// exist when such a message arrives.
		Session session=Main.Instance.GetSession();
		
		// For most types the Session, Match or another manager is updated before the listeners
		// run, so callbacks see the new state. NEXT_SEASON_RESULT is the exception and calls
		// listeners first.
		switch (type) {
			case CricketMessage.SESSION_CREATE_SUCCESS:
				SessionCreateSuccessMessage sessionCreateSuccessMessage=JsonConvert.DeserializeObject<SessionCreateSuccessMessage>(str);
				Main.Instance.OnSessionCreateSuccess(sessionCreateSuccessMessage);
				break;
			case CricketMessage.SESSION_RESUME_RESULT:
				SessionResumeResultMessage sessionResumeResultMessage=JsonConvert.DeserializeObject<SessionResumeResultMessage>(str);
				Main.Instance.OnSessionResumeResult(sessionResumeResultMessage);
				break;
			case CricketMessage.LOGIN_RESULT:
				LoginResultMessage loginResultMessage=JsonConvert.DeserializeObject<LoginResultMessage>(str);
				HandleCallback(loginResultMessage);
				// The callback runs before session start, so listeners see the result before
				// loggedIn can change; a failed login starts no session.
				if (loginResultMessage.result) HandleSessionStart();
				break;
			case CricketMessage.CREATE_USER_SUCCESS:
				// Session start runs before the callback here, the reverse of the LOGIN_RESULT
				// order.
				HandleSessionStart();
				CreateUserSuccessMessage createUserSuccessMessage=JsonConvert.DeserializeObject<CreateUserSuccessMessage>(str);
				HandleCallback(createUserSuccessMessage);
				break;
			case CricketMessage.CREATE_USER_FAIL:
				HandleCallback(JsonConvert.DeserializeObject<CreateUserFailMessage>(str));
				break;
			case CricketMessage.GAME_CREATE_RESULT:
				HandleCallback(JsonConvert.DeserializeObject<GameCreateResultMessage>(str));
				break;
			case CricketMessage.MATCH_CREATE_SUCCESS:
				MatchCreateSuccessMessage matchCreateSuccessMessage=JsonConvert.DeserializeObject<MatchCreateSuccessMessage>(str);
				session.HandleMatchCreateSuccess(matchCreateSuccessMessage);
				HandleCallback(matchCreateSuccessMessage);
				break;
			case CricketMessage.SESSION_INFO:
				SessionInfoMessage sessionInfoMessage=JsonConvert.DeserializeObject<SessionInfoMessage>(str);
				session.HandleSessionInfo(sessionInfoMessage);
                HandleCallback(sessionInfoMessage);
				break;
			case CricketMessage.MATCH_STATE:
				MatchStateMessage matchStateMessage=JsonConvert.DeserializeObject<MatchStateMessage>(str);
				session.Match.HandleMatchState(matchStateMessage);
				HandleCallback(matchStateMessage);
				break;
			case CricketMessage.MATCH_RESUME:
				MatchResumeMessage matchResumeMessage=JsonConvert.DeserializeObject<MatchResumeMessage>(str);
				HandleCallback(matchResumeMessage);
				break;
			case CricketMessage.COIN_TOSS_RESULT:
				HandleCallback(JsonConvert.DeserializeObject<CoinTossResultMessage>(str));
				break;
			case CricketMessage.COIN_TOSS_CHOICE:
				HandleCallback(JsonConvert.DeserializeObject<CoinTossChoiceMessage>(str));
				break;
			case CricketMessage.INNINGS_START:
				InningsStartMessage inningsStartMessage=JsonConvert.DeserializeObject<InningsStartMessage>(str);
				session.Match.HandleInningsStart(inningsStartMessage);
				HandleCallback(inningsStartMessage);
				break;
			case CricketMessage.CRICKETER_IMAGE:
				CricketerImageMessage cricketerImageMessage=JsonConvert.DeserializeObject<CricketerImageMessage>(str);
				// data is the packet's binary block, or null when its length was zero.
				session.HandleCricketerImage(cricketerImageMessage, data);
				HandleCallback(cricketerImageMessage);
				break;
			case CricketMessage.OVER_START:
				OverStartMessage overStartMessage=JsonConvert.DeserializeObject<OverStartMessage>(str);
				session.Match.HandleOverStart(overStartMessage);
				HandleCallback(overStartMessage);
				break;
			case CricketMessage.OVER_END:
				HandleCallback(JsonConvert.DeserializeObject<OverEndMessage>(str));
				break;
			case CricketMessage.NEXT_FIXTURE:
				HandleCallback(JsonConvert.DeserializeObject<NextFixtureMessage>(str));
				break;
			case CricketMessage.NEXT_SEASON_RESULT:
				NextSeasonResultMessage nextSeasonResultMessage=JsonConvert.DeserializeObject<NextSeasonResultMessage>(str);
				// Listeners run before Session handles this result, so they see the state from
				// before it is applied.
				HandleCallback(nextSeasonResultMessage);
				session.HandleNextSeasonResult(nextSeasonResultMessage);
				break;
			case CricketMessage.LOAD_SQUAD:
				HandleCallback(JsonConvert.DeserializeObject<LoadSquadMessage>(str));
				break;
			case CricketMessage.UPGRADE_SKILL:
				HandleCallback(JsonConvert.DeserializeObject<UpgradeSkillMessage>(str));
				break;
			case CricketMessage.GAME_DATA:
				GameDataMessage gameDataMessage=JsonConvert.DeserializeObject<GameDataMessage>(str);
				session.HandleGameData(gameDataMessage, data);
				HandleCallback(gameDataMessage);
				break;
			case CricketMessage.BOWL:
				HandleCallback(JsonConvert.DeserializeObject<BowlMessage>(str));
				break;
			case CricketMessage.DELIVERY:
				DeliveryMessage deliveryMessage=JsonConvert.DeserializeObject<DeliveryMessage>(str);
				session.Match.HandleDelivery(deliveryMessage);
				HandleCallback(deliveryMessage);
				break;
			case CricketMessage.DELIVERY_START:
				DeliveryStartMessage deliveryStartMessage=JsonConvert.DeserializeObject<DeliveryStartMessage>(str);
				session.Match.HandleDeliveryStart(deliveryStartMessage);
				HandleCallback(deliveryStartMessage);
				break;
			case CricketMessage.MATCH_READY:
				HandleCallback(JsonConvert.DeserializeObject<MatchReadyMessage>(str));
				break;
			case CricketMessage.COMMENTARY:
				HandleCallback(JsonConvert.DeserializeObject<CommentaryMessage>(str));
				break;
			case CricketMessage.BATTER_READY:
				BatterReadyMessage batterReadyMessage=JsonConvert.DeserializeObject<BatterReadyMessage>(str);
				session.Match.HandleBatterReady(batterReadyMessage);
				HandleCallback(batterReadyMessage);
				break;
			case CricketMessage.PING:
				// A PING from the server only clears the ping timeout and is not passed to
				// listeners.
				HandlePing();
				break;
			case CricketMessage.INNINGS_END:
				HandleCallback(JsonConvert.DeserializeObject<InningsEndMessage>(str));
				break;
			case CricketMessage.DELIVERY_END:
				HandleCallback(JsonConvert.DeserializeObject<DeliveryEndMessage>(str));
				break;
			case CricketMessage.MATCH_END:
				MatchEndMessage matchEndMessage=JsonConvert.DeserializeObject<MatchEndMessage>(str);
				session.Match.HandleMatchEnd(matchEndMessage);
				HandleCallback(matchEndMessage);
				break;
			case CricketMessage.SUPER_OVER:
				HandleCallback(JsonConvert.DeserializeObject<SuperOverMessage>(str));
				break;
			case CricketMessage.IN_APP_PURCHASE_RESULT:
				InAppPurchaseResultMessage inAppPurchaseResultMessage=JsonConvert.DeserializeObject<InAppPurchaseResultMessage>(str);
				session.HandleInAppPurchaseResult(inAppPurchaseResultMessage);
				IAPManager.Instance.OnInAppPurchaseResultMessage(inAppPurchaseResultMessage.type, inAppPurchaseResultMessage);
				HandleCallback(inAppPurchaseResultMessage);
				break;
			case CricketMessage.REWARD:
				RewardMessage rewardMessage=JsonConvert.DeserializeObject<RewardMessage>(str);
				session.HandleReward(rewardMessage);
				HandleCallback(rewardMessage);
				break;
			case CricketMessage.COSTS:
				CostsMessage costsMessage=JsonConvert.DeserializeObject<CostsMessage>(str);
				session.HandleCosts(costsMessage);
				HandleCallback(costsMessage);
				break;
			case CricketMessage.MATCH_AUTO_REQUEST:
				MatchAutoRequestMessage matchAutoRequestMessage=JsonConvert.DeserializeObject<MatchAutoRequestMessage>(str);
				session.Match.HandleMatchAutoRequest(matchAutoRequestMessage);
				HandleCallback(matchAutoRequestMessage);
				break;
			case CricketMessage.MATCH_AUTO_RESPONSE:
				MatchAutoResponseMessage matchAutoResponseMessage=JsonConvert.DeserializeObject<MatchAutoResponseMessage>(str);
				session.Match.HandleMatchAutoResponse(matchAutoResponseMessage);
				HandleCallback(matchAutoResponseMessage);
				break;
			case CricketMessage.STATISTICS_MATCH:
				StatisticsMatchMessage statisticsMatchMessage=JsonConvert.DeserializeObject<StatisticsMatchMessage>(str);
				session.Match.HandleStatisticsMatch(statisticsMatchMessage);
				HandleCallback(statisticsMatchMessage);
				break;
			case CricketMessage.PAIR_RESULT:
                PairResultMessage pairResultMessage = JsonConvert.DeserializeObject<PairResultMessage>(str);
                DeepLinkManager.Instance.HandlePairResult(pairResultMessage);
                HandleCallback(pairResultMessage);
                break;
			// Unknown types are logged and dropped. Their sequence number has already been
			// consumed, so the stream stays in step.
			default:
				Debug.Log($"UNKNOWN MESSAGE: type=[{type}] payload=[{str}]");
				break;
		}
	}
	
	/// <summary>
	/// Marks the user logged in and sends the notification device token, but only when notification
	/// permission is granted. Otherwise loggedIn is left as it was.
	/// </summary>
	private void HandleSessionStart() {
        if (NotificationManager.Instance.GetState()==NotificationManager.STATE_GRANTED) {
		    loggedIn=true;
            NotificationPermissionMessage m=new NotificationPermissionMessage();
            m.deviceToken=NotificationManager.Instance.GetDeviceToken();
            SendMessage(m);
        }
	}

	private void HandlePing() {
		// A zero pingTimeout disarms the check in Update until the next ping is sent.
		pingTimeout=0.0f;
		// Alive!
	}
	
	/// <summary>
	/// Invokes every callback registered for the message's type, passing the type code and the
	/// message; nothing happens when none is registered. Callbacks run synchronously, so an
	/// exception in one skips those after it and leaves the rest of OnMessage.
	/// </summary>
	private void HandleCallback(CricketMessage o) {
		if (listeners[o.type]!=null) {
			listeners[o.type](o.type, o);
		}
	}

	/// <summary>
	/// Messages are dropped silently while there is no transport or the manager is disabled, and
	/// then no sequence number is used. The number grows only after Write queues the packet, so the
	/// numbers are consecutive over the messages actually queued.
	/// </summary>
	public void SendMessage(CricketMessage o) {
		if (messageTransport==null) return;
	
		if (disabled) return;
		
		string payload=JsonUtility.ToJson(o);
		// Falls back to the numeric code for types that have no name.
		string type_name=type_names[o.type]==null ? o.type.ToString() : type_names[o.type];
		Debug.Log($"SEND: type=[{type_name}] msn =[{send_message_sequence_number}] payload =[{payload}] binaryData=[{(o.data==null ? "null" : o.data.Length.ToString())}]");
		messageTransport.Write(send_message_sequence_number, o.type, payload, o.data);
		send_message_sequence_number+=1;
	}
	
	
	
	
}

/// <summary>
/// Frames messages for a WebSocketSharp socket. Socket event handlers only queue packets or set
/// flags, and Update, called from NetworkManager.Update, hands them to the manager.
/// </summary>
internal class WebSocketMessageTransport : IMessageTransport {
	private NetworkManager networkManager;
	private WebSocketSharp.WebSocket ws;
	/// <summary>
	/// Reusable buffer that holds one outgoing packet at a time while Write builds it.
	/// </summary>
	private System.IO.MemoryStream stream;
	private System.IO.BinaryWriter writer;
	private System.IO.BinaryReader reader;
	/// <summary>
	/// readQueue holds raw packets from OnMessage until Update parses them; writeQueue holds framed
	/// packets until SendBuffer sends them.
	/// </summary>
	private System.Collections.Concurrent.ConcurrentQueue<byte[]> readQueue, writeQueue;
	/// <summary>
	/// justConnected is a one-shot flag: OnOpen sets it and Update uses it once to call
	/// NetworkManager.OnConnect.
	/// </summary>
	private bool connected, justConnected;
	private string disconnectReason;

	/// <summary>
	/// Chooses the server address, registers the socket events, opens the socket and creates the
	/// write buffer and both queues.
	/// </summary>
	public void Connect() {
		string address;
		if (networkManager.DebugHost) {
			address="wss://192.168.1.84:9001";
		} else {
			address="wss://game.matchserver.example";
		}
		// CRICKET_SERVER_ADDRESS, when set, is the address used instead of those above.
		address=System.Environment.GetEnvironmentVariable("CRICKET_SERVER_ADDRESS") ?? address;
		
		Debug.Log("WebSocketMessageTransport: Connect. host=["+address+"]");
		
		ws=new WebSocketSharp.WebSocket(address);
		ws.OnError+=OnError;
		ws.OnMessage+=OnMessage;
		ws.OnClose+=OnClose;
		ws.OnOpen+=OnOpen;
		ws.Connect();
		
		stream=new System.IO.MemoryStream();
		writer=new System.IO.BinaryWriter(stream, System.Text.Encoding.UTF8);
		
		readQueue=new System.Collections.Concurrent.ConcurrentQueue<byte[]>();
		writeQueue=new System.Collections.Concurrent.ConcurrentQueue<byte[]>();
	}
	
	// Send packets from queue
	public void SendBuffer() {
		while (writeQueue.TryDequeue(out byte []packet)) ws.Send(packet);
	}
	
	public void Disconnect() {
		// Clearing connected at once stops Update from sending queued packets.
		ws.CloseAsync();
		ws=null;	// Can cause crash if outstanding messages to process
		connected=false;
	}

	/// <summary>
	/// Only records the reason; Update passes it to NetworkManager.OnDisconnect on its next call.
	/// </summary>
	private void OnClose(object sender, WebSocketSharp.CloseEventArgs e) {
		Debug.Log("WebSocket: OnClose");
		disconnectReason=e.Reason;
		connected=false;
	}

	/// <summary>
	/// Errors are only logged here. A lost connection is handled through OnClose or the ping
	/// timeout.
	/// </summary>
	private void OnError(object sender, WebSocketSharp.ErrorEventArgs e) {
		Debug.Log($"WebSocket: OnError {e.Message}");
	}

	private void OnOpen(object sender, System.EventArgs e) {
		connected=true;
		justConnected=true;
	}

	public void SetNetworkManager(NetworkManager networkManager) {
		this.networkManager=networkManager;
	}

	/// <summary>
	/// Order on each call: report a close, report an open, parse and deliver every queued packet,
	/// then send queued packets if the socket is open.
	/// </summary>
	public void Update() {
		if (disconnectReason!=null) {
			networkManager.OnDisconnect(disconnectReason);
			disconnectReason=null;
		}
		
		if (justConnected) {
			networkManager.OnConnect();
			justConnected=false;
		}
		
		// Packet layout: type byte, msn Int32, payload length Int32, UTF-8 JSON payload, binary
		// length Int32, then that many bytes. BinaryReader reads the integers little-endian.
		while (readQueue.TryDequeue(out byte []packet))	{
			MemoryStream packetStream=new MemoryStream(packet);
			reader=new BinaryReader(packetStream, UTF8Encoding.UTF8);
			packetStream.Position=0;
			
			byte type=reader.ReadByte();
			int msn=reader.ReadInt32();
			int payloadLength=reader.ReadInt32();
			string payload=UTF8Encoding.UTF8.GetString(reader.ReadBytes(payloadLength));
			int binaryDataLength=reader.ReadInt32();
			byte []binaryData=null;
			
			// A zero length leaves binaryData null, so handlers receive null rather than an empty
			// array.
			if (binaryDataLength>0) binaryData=reader.ReadBytes(binaryDataLength);
		
			networkManager.OnMessage(msn, type, payload, binaryDataLength, binaryData);
		}
		
		if (connected) SendBuffer();
	}

	private void OnMessage(object sender, WebSocketSharp.MessageEventArgs e) {
		// Text frames are ignored; only binary frames are queued.
		if (e.IsBinary) readQueue.Enqueue(e.RawData);
	}

	/// <summary>
	/// Writes the same layout that Update parses and queues the packet. Nothing is sent until
	/// SendBuffer runs.
	/// </summary>
	public void Write(int msn, byte type, string data, byte []binaryData) {
		byte []payload=Encoding.UTF8.GetBytes(data);
		writer.Write(type);
		writer.Write(msn);
		writer.Write(payload.Length);
		writer.Write(payload);
		
		// 13 is the fixed header: one type byte plus three 4-byte integers. Example: a 10-byte
		// payload with no binary data makes a 23-byte packet.
		int count=payload.Length+13;
		
		if (binaryData==null) writer.Write(0);
		else {
			writer.Write(binaryData.Length);
			writer.Write(binaryData);
			count+=binaryData.Length;
		}
		
		writer.Flush();
		// Rewinds to copy out exactly the bytes just written, then truncates so the next Write
		// starts from an empty buffer.
		stream.Position=0;
		byte []packet=new byte[count];
		stream.ReadExactly(packet);
		writeQueue.Enqueue(packet);
		stream.SetLength(0);
	}
}
