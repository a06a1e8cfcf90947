/*
 * Sets up the GetJar Android client from stored config and turns what it reports back into voucher
 * redemptions and in-game currency rewards. SfStart reads the app token and currency key, builds
 * and connects the Java client, copies the prompt texts into statics and registers the two GetJar
 * ad integrations, which then read the flags and strings published here. Connection results set
 * _enableEarnUi or _isResolutionPending. Voucher tokens from activity results or background work
 * are queued, and Update drains the queue only while the client reports it is connected.
 * OnVoucherRedeemed skips tokens already seen, credits EARN amounts in UNMANAGED currency through
 * Sparrow and confirms the voucher.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using LitJson;

public class SfGetJarConfig : MonoBehaviour {

    private string appToken;
    /// <summary>
    /// Read from the sf-getjar-secret config key, but used as the GetJar currency key that
    /// showEarnUi receives.
    /// </summary>
    private string currencyKey;
    //confirm prompt strings
    public static String _confirmVCTitle;
    public static String _confirmVCDescription;
    public static String _confirmYes;
    public static String _confirmNo;
    //Get Jar Configs 
    private static string _applicationToken;
    /// <summary>
    /// Set in SfStart from currencyKey and passed to showEarnUi here and by both GetJar
    /// integrations.
    /// </summary>
    public static string CURRENCY_KEY;
    //Switch for on/off in editor
    public bool switchedOn = true;
    /// <summary>
    /// SfLibAdIntegrationGetJarPrompt replaces ##vc-name## in this title and in the description
    /// with Sparrow.vcName; the config keys sf-getjar-vctitle and sf-getjar-vcdescr override these
    /// defaults.
    /// </summary>
    public string confirmVCTitle = "Earn FREE ##vc-name##?";
    public string confirmVCDescription = "Try an app to earn ##vc-name##?";
    public string confirmYes = "Yes";
    public string confirmNo = "No";
    /// <summary>
    /// Names under which SfStart registers the plain and prompt integrations with
    /// SfLibAdPlacementManager.
    /// </summary>
    private string _integrationName = "getjar";
    private string _integrationNamePrompt = "getjar-prompt";
    //Setup the VC reward
    public static int _vcReward = 10;
    //Internal code
    private static readonly object _QueueLock = new object();
    /// <summary>
    /// Voucher tokens awaiting redemption, guarded by _QueueLock. EnqueueRedemptionWork adds a
    /// token only if it is not already waiting, and ProcessRedemptionWork empties the queue.
    /// </summary>
    private static readonly Queue<string> _VoucherQueue = new Queue<string>();
    private static readonly object _UiMessagesLock = new object();
    /// <summary>
    /// Status texts for the player, appended under _UiMessagesLock by the connection and redemption
    /// callbacks.
    /// </summary>
    private static readonly List<string> _UiMessages = new List<string>();
    private static readonly object _RedeemedVouchersLock = new object();
    /// <summary>
    /// Tokens already credited in this run. OnVoucherRedeemed checks and adds a token under
    /// _RedeemedVouchersLock, so a token reported twice is rewarded once. The list is held in
    /// memory only and starts empty on each launch.
    /// </summary>
    private static readonly List<string> _RedeemedVouchers = new List<string>();
    //Public code hooks
    public static AndroidJavaObject _rsdkGetjarClientBuilder = null;
    /// <summary>
    /// Java client shared with the integrations; it is null until SfStart builds it and again after
    /// OnApplicationQuit disposes it.
    /// </summary>
    public static AndroidJavaObject _rsdkGetjarClient = null;
    /// <summary>
    /// Set when a connection fails with a resolution available; the integrations' show path then
    /// opens the resolution UI instead of the earn UI and clears this flag.
    /// </summary>
    public static bool _isResolutionPending = false;
    /// <summary>
    /// Set when the resolution UI is shown, so that the next Connected callback opens the earn UI
    /// once and clears the flag.
    /// </summary>
    public static bool _showEarnOnConnect = false;
    /// <summary>
    /// Gates cacheAd and canShowAd in both GetJar integrations. Connected and a resolvable
    /// connection failure set it true, and nothing here sets it back to false.
    /// </summary>
    public static bool _enableEarnUi = false;

    void Awake(){
        // Keeps the component, and with it the voucher processing in Update, alive across scene
        // loads.
        DontDestroyOnLoad(this);
    }

    /// <summary>
    /// Enables the earn UI. If the resolution UI was shown before this connection, it opens the
    /// earn UI right away, with results routed to OnActivityResult.
    /// </summary>
    public void Connected() {
        Debug.Log("GETJAR: Connected()");
        _enableEarnUi = true;
        if (_showEarnOnConnect == true) {
            _showEarnOnConnect = false;
            _rsdkGetjarClient.Call("showEarnUi", CURRENCY_KEY, "GetJar Config", "OnActivityResult");
        }
    }

    /// <summary>
    /// The payload is an object with has_resolution and error_code. With a resolution, the earn UI
    /// is still enabled and the next show goes through showResolutionUi; otherwise a message
    /// carrying the error code is queued. Null or empty input is ignored.
    /// </summary>
    public void ConnectionFailed(string resultJson) {
        Debug.Log("GETJAR: ConnectionFailed() recieved: " + resultJson);
        if (!String.IsNullOrEmpty(resultJson)) {
            //{"has_resolution": option bool, "error_code": int}
            var map = JsonMapper.ToObject(resultJson);
            // ToJson renders the JSON boolean as true or false, which is text Boolean.Parse
            // accepts.
            bool hasResolution = Boolean.Parse(map["has_resolution"].ToJson());
            if (hasResolution == true) {
                _isResolutionPending = true;
                _enableEarnUi = true;
            } else {
                int errorCode = Int32.Parse(map["error_code"].ToJson());
                lock (_UiMessagesLock) {
                    _UiMessages.Add("Getjar could not connect [" + errorCode + "]");
                }
            }
        }
    }

    /// <summary>
    /// Handles results of the activity opened by showResolutionUi or showEarnUi. A result_code of
    /// -1 is Android's RESULT_OK. With request code 31 the client reconnects; with request code 32
    /// the data object is passed to the redemption queue. Every other combination is ignored.
    /// </summary>
    public void OnActivityResult(string resultJson) {
        Debug.Log("GETJAR: OnActivityResult() received: " + resultJson);
        JsonData data = JsonMapper.ToObject(resultJson);
        // ToJson of a JSON number yields its digits, for example -1, which Int32.Parse reads back.
        int resultCode = Int32.Parse(data["result_code"].ToJson());
        int requestCode = Int32.Parse(data["request_code"].ToJson());
        //{"result_code":-1,"request_code":31,"data":{"getjar.voucher_token":"<voucher-token>"}}
        if (resultCode == -1 && requestCode == 31) {
            if (_rsdkGetjarClient != null){
                _rsdkGetjarClient.Call("connect");
            }
        } else if (resultCode == -1 && requestCode == 32) {
            if (_rsdkGetjarClient != null) {
                if (data["data"] != null) {
                    EnqueueRedemptionWork(data["data"].ToJson());
                }
            }
        }
    }

    /// <summary>
    /// The background result is parsed for getjar.voucher_token in the same way as the data of an
    /// activity result.
    /// </summary>
    public void BackgroundWorkFinished(string resultJson) {
        Debug.Log("GETJAR: BackgroundWorkFinished() recieved: " + resultJson);
        EnqueueRedemptionWork(resultJson);
    }

    /// <summary>
    /// Handles the redemption result for one voucher. Status 0 carries a signed voucher whose
    /// signed_transaction_data is itself a JSON string, so it is parsed a second time to reach the
    /// token and amounts. Status 3 means the voucher was already redeemed, and any other status is
    /// reported as a failure.
    /// </summary>
    public void OnVoucherRedeemed(string resultJson) {
        Debug.Log("GETJAR: OnVoucherRedeemed() recieved: " + resultJson);
        // {"status_code":int, "result":Voucher}
        JsonData map = JsonMapper.ToObject(resultJson);
        int statusCode = Int32.Parse(map["status_code"].ToJson());
        if (statusCode == 0) {
            //Voucher{"key_index":int,"transaction_signature":"string","signed_transaction_data":"string"}
            JsonData voucher = map["result"];
            int keyIndex = Int32.Parse(voucher["key_index"].ToJson());
            string transSig = voucher["transaction_signature"].ToString();
            string transData = voucher["signed_transaction_data"].ToString();

            //SignedTransactionData{"version":int,"voucher_token":"string","currency_type":"string","currency_key":"string","currency_name":"string","currency_amount":int,"currency_display_amount":"string","transaction_type":"string","developer_payload":"string"}
            JsonData trans = JsonMapper.ToObject(transData);
            string voucherToken = trans["voucher_token"].ToString();

            // This duplicate check runs before any crediting. A token already handled in this run
            // returns at once, with no second reward and no second confirmVoucher call.
            lock (_RedeemedVouchersLock) {
                if (!_RedeemedVouchers.Contains(voucherToken)) {
                    _RedeemedVouchers.Add(voucherToken);
                } else {
                    return;
                }
            }

            string transType = trans["transaction_type"].ToString();
            // Only EARN transactions in UNMANAGED currency credit the player. Other types are only
            // logged, and the voucher is still confirmed below.
            if ("EARN".Equals(transType)) {
                string currType = trans["currency_type"].ToString();
                if ("UNMANAGED".Equals(currType)) {
                    string currKey = trans["currency_key"].ToString();
                    string currAmountDisp = trans["currency_display_amount"].ToString();
                    string currName = trans["currency_name"].ToString();
                    string currAmount = trans["currency_amount"].ToString();
                    string devPayload = trans["developer_payload"].ToString();
                    lock (_UiMessagesLock) {
                        Sparrow sparrow = Sparrow.GetInstance();
                        if (sparrow != null) {
                            // The currency_amount text is converted to a number (for example "10"
                            // becomes 10) and credited with the source ad/getjar.
                            sparrow.VcReward(Convert.ToInt32(currAmount), "ad/getjar");
                        }
                        _UiMessages.Add(currAmountDisp + " earned [" + voucherToken + "]");
                    }
                } else {
                    Debug.LogWarning("GETJAR: OnVoucherRedeemed() unsupported currency type: " + currType);
                }
            } else {
                Debug.LogWarning("GETJAR: OnVoucherRedeemed() unsupported transaction type: " + transType);
            }
            // Every first-seen voucher with status 0 is confirmed, whatever its transaction or
            // currency type.
            _rsdkGetjarClient.Call("confirmVoucher", voucherToken);
        } else if (statusCode == 3) {
            lock (_UiMessagesLock) {
                _UiMessages.Add("Voucher Already Redeemed");
            }
            Debug.Log("GETJAR: OnVoucherRedeemed() Voucher Already Redeemed");
        } else {
            lock (_UiMessagesLock) {
                _UiMessages.Add("Redeem failed (statusCode:" + statusCode + ")");
            }
            Debug.LogWarning("GETJAR: OnVoucherRedeemed() non-success statusCode: " + statusCode);
        }
    }

    /// <summary>
    /// Queues the getjar.voucher_token value of a JSON object when that value is non-empty. Null or
    /// empty JSON leaves the queue unchanged, and a token that is already waiting is not queued
    /// twice.
    /// </summary>
    private void EnqueueRedemptionWork(string json) {
        if (json != null && json.Length > 0) {
            var data = JsonMapper.ToObject(json);
            if (data["getjar.voucher_token"] != null) {
                string voucherToken = data["getjar.voucher_token"].ToString();
                if (voucherToken != null && voucherToken.Length > 0) {
                    lock (_QueueLock) {
                        if (!_VoucherQueue.Contains(voucherToken)) {
                            _VoucherQueue.Enqueue(voucherToken);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Runs from Update while the client is connected. It issues one redeemVoucher call per queued
    /// token, and the results come back to OnVoucherRedeemed. The user id falls back to "1" when no
    /// Sparrow instance exists.
    /// </summary>
    private void ProcessRedemptionWork() {
        if (_VoucherQueue.Count > 0) {
            lock (_QueueLock) {
                while (_VoucherQueue.Count > 0) {
                    string userUid = "1";
                    Sparrow sparrow = Sparrow.GetInstance();
                    if (sparrow != null) {
                        userUid = sparrow.GetUserUid();
                    }
                    //Dequeue a single voucher and call redeemVoucher()
                    String voucherToken = _VoucherQueue.Dequeue();
                    _rsdkGetjarClient.Call("redeemVoucher", voucherToken, userUid, "GetJar Config", "OnVoucherRedeemed");
                }
            }
        }
    }

    void OnApplicationPause(bool paused) {
        if (paused == false && _rsdkGetjarClient != null && _rsdkGetjarClient.Call<bool>("isConnected")) {
            //We found a connection, so check for any revenue that went unprocessed because the app was in the background.
            _rsdkGetjarClient.Call("processOutstandingWork");
        }
    }

    void OnApplicationQuit() {
        Debug.Log("GETJAR: OnApplicationQuit()");
        if (_rsdkGetjarClient != null) {
            // Releases the Java object and clears the reference, so Update and the integrations'
            // null checks stop further calls.
            _rsdkGetjarClient.Dispose();
            _rsdkGetjarClient = null;
        }
    }

    /// <summary>
    /// Polls isConnected through the Java bridge every frame while a client exists. Redemption runs
    /// only while connected, so tokens queued while offline wait in the queue.
    /// </summary>
    void Update() {
        if (_rsdkGetjarClient != null){
            if (_rsdkGetjarClient.Call<bool>("isConnected")){
                ProcessRedemptionWork();
            }
        }
    }

	/// <summary>
	/// Destroys the object when it is switched off or either config value is empty. Otherwise it
	/// builds and connects the client, copies the prompt texts into the statics and registers both
	/// integrations.
	/// </summary>
	void SfStart(){
		appToken = SfLibUserData.GetConfig ("sf-getjar-appid", string.Empty);
        currencyKey = SfLibUserData.GetConfig("sf-getjar-secret", string.Empty);

        //destroy if off or insufficient tokens
        if (switchedOn == false || appToken.Length == 0 || currencyKey.Length == 0) {
            Destroy(gameObject);
			return;
		}
		
		Debug.Log("GETJAR: SfStart()");

        _applicationToken = appToken;
        CURRENCY_KEY = currencyKey;

        // The builder receives the app token plus three pairs made of "GetJar Config" and a method
        // of this class, the handlers for background work, connection success and connection
        // failure.
        _rsdkGetjarClientBuilder = new AndroidJavaObject("com.getjar.sdk.unity.GetjarClientBuilder",
            _applicationToken,
            "GetJar Config",
            "BackgroundWorkFinished",
            "GetJar Config",
            "Connected",
            "GetJar Config",
            "ConnectionFailed");
        // new sf-getjar-pickaccount key to map to setAccountPickerTitle WL-5389
        _rsdkGetjarClientBuilder.Call("setAccountPickerTitle", SfLibUserData.GetConfig("sf-getjar-pickaccount", "Please pick an account"));
        // The client is created from the builder's id and connects at once. The outcome arrives
        // through Connected or ConnectionFailed.
        String builderId = _rsdkGetjarClientBuilder.Call<String>("getBuilderId");
        _rsdkGetjarClient = new AndroidJavaObject("com.getjar.sdk.unity.GetjarClient", builderId);
        _rsdkGetjarClient.Call("connect");
        
		// Config values override the inspector defaults, and the results are copied into the
		// statics that the prompt integration reads.
		confirmVCTitle = SfLibUserData.GetConfig("sf-getjar-vctitle", confirmVCTitle);
		confirmVCDescription = SfLibUserData.GetConfig("sf-getjar-vcdescr", confirmVCDescription);
		
		confirmYes = SfLibUserData.GetConfig("sf-getjar-confirm", confirmYes);
		confirmNo = SfLibUserData.GetConfig("sf-getjar-cancel", confirmNo);
		
		_confirmVCTitle = confirmVCTitle;
		_confirmVCDescription = confirmVCDescription;
		
		_confirmYes = confirmYes;
		_confirmNo = confirmNo;
		
		SfLibAdPlacementManager.addAdIntegration(_integrationNamePrompt, new SfLibAdIntegrationGetJarPrompt());
		SfLibAdPlacementManager.addAdIntegration(_integrationName, new SfLibAdIntegrationGetJar());
	}

}
