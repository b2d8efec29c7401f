/*
 * Runs the chat panel: opening it sets the shared pause reason and shows the canvas, and closing
 * clears both. Sent text is trimmed and broadcast with the sender's name, and every client plays
 * an optional sound and shifts its lines down.
 */
using Photon;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class ChatMan : Photon.MonoBehaviour {
	
	public GameObject ChatCanvas;
	public InputField txtMyChat;
	public GameObject ChatContainer;
	int nextFreeLine;
	public GameObject[] chatButtons;
	public Toggle chatSound;

	#region singleton business
	
	private static ChatMan s_Instance = null;
	/// <summary>
	/// Returns the cached instance, or else one found in the scene, or else a new object given this
	/// component.
	/// </summary>
	public static ChatMan instance {
		get {
			if(s_Instance == null) {
				s_Instance =  FindObjectOfType(typeof(ChatMan)) as ChatMan;
			}
			
			if (s_Instance == null)
			{
				var obj = new GameObject("ChatMan");
				s_Instance = obj.AddComponent(typeof(ChatMan)) as ChatMan;
				Debug.Log ("Could not locate an ChatMan object.  AManager was Generated Automaticly.");
			}
			
			return s_Instance;
		}
	}
	
	#endregion
	// Use this for initialization
	void Start () {
		// The panel stays hidden until openChat is called.
		this.ChatCanvas.SetActive (false);		
	}
		
	public void openChat() {
		FocusMan.instance.pauseReason = "chat";
		txtMyChat.text = string.Empty;
		this.ChatCanvas.SetActive (true);
	}
	
	public void closeChat() {
		FocusMan.instance.pauseReason = string.Empty;
		this.ChatCanvas.SetActive (false);
	}
	
	public void processBtn(string btnName) {
		dd ("chat process shop button=" + btnName);
		switch(btnName) {
			
		case "shopClothingBtn":
			
			break;
		case "BtnSend":
			sendChat ();
			break;
		case "BtnHack":
			PlayerManager.instance.hmode = true;
			aa.instance.ppturd = 1;
			break;
		}
	}
	
	private void dd(string msg) {
	}
	void sendChat() {
		// Whitespace-only input is never sent.
		if(txtMyChat.text.Trim() != string.Empty) {
			// PhotonTargets.All includes the sender, so the sender's own panel also fills through
			// rpc_sendchat.
			photonView.RPC("rpc_sendchat",PhotonTargets.All, new object[] { aa.instance.ppplayerName,txtMyChat.text.Trim() });
			txtMyChat.text = string.Empty;
		}
	}
	
	[RPC]
	private void rpc_sendchat(string playerName,string msg) {
		addNewChat (playerName, msg);
	}
	
	void addNewChat(string playerName,string msg){
		
		if( this.chatSound.isOn){
			SoundManager.instance.playSound("chatarrive",PlayerManager.instance.player.transform.position,Random.Range(0.8f,1.1f),1f,false);		
		}
		
		string playerCache =string.Empty;
		string currentPlayer = playerName;
		string chatCache = string.Empty;
		string currentChat = msg;
		// Each button takes the incoming line and passes its old text to the next button, stopping
		// at the first empty slot. With lines A and B and a blank third slot, a new line C gives
		// C, A, B. When every slot is full, the last line drops off.
		foreach( GameObject go in this.chatButtons) {
			foreach( Transform child in go.transform )
			{
				if(child.gameObject.name == "txtPlayer") {
					playerCache = child.GetComponent<Text>().text.Trim();
					child.GetComponent<Text>().text = currentPlayer;
				}
				if(child.gameObject.name == "txtChat") {
					chatCache = child.GetComponent<Text>().text.Trim();
					child.GetComponent<Text>().text = currentChat;
				}
			}
			if( playerCache == string.Empty) {
				break;
			}
			currentPlayer = playerCache;
			
			if(chatCache == string.Empty){
				break;
			}
			
			currentChat = chatCache;
		}
		hud.instance.showLatestChat (msg);
	}
	
}
