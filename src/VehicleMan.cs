using UnityEngine;

public class VehicleMan : Photon.MonoBehaviour {

	public Transform[] cars; // 5 cars in game at the moment

	public Transform[] carDriverSeats;
	public Transform[] carPassengerSeats;
	public Transform[] outPositionDriver;
	public Transform[] outPositionPassenger;
	public Transform[] carsFocusTP;
	public Transform[] carsFocusFP;

	public int[] carplayers; // each array element is index to the cars array, value = 0 no players, 1 driving, 2 full, 3 passenger
	public int[] cardrivers; // list of driver photon ID's for each car. (ID's for players that are driving a car)
	public int[] carpassengers; // list of passenger photon ID's for each car.

	public string carsWithSingleSeats = "1"; // which car[] elements are 1 seat vehicles. Can be 1 or many but separated by commas.

	public string localDriverState = string.Empty; // not in use ...2015.09.09 

	private static VehicleMan s_Instance = null;

	public static VehicleMan instance {
		get {
			if(s_Instance == null) {
				s_Instance = FindObjectOfType(typeof (VehicleMan)) as VehicleMan;
			}

			if (s_Instance == null) {
				GameObject obj = new GameObject("VehicleMan"); 
				s_Instance = obj.AddComponent(typeof (VehicleMan)) as VehicleMan; 
				Debug.Log ("Could not locate an VehicleMan object.  AManager was Generated Automaticly.");
			}
			
			return s_Instance;
		}
	}
	

	// Use this for initialization
	void Start () {

		carplayers = new int[5];
		carplayers[0] = 0;
		carplayers[1] = 0;
		carplayers[2] = 0;
		carplayers[3] = 0;
		carplayers[4] = 0;
	}
	

	public void moveCar(int carNumber, Vector3 pos, Quaternion rot){

		cars[carNumber].transform.position = pos;
		cars[carNumber].transform.rotation = rot;
	}
	public Vector3 getDriverSeatPosition(int carNumber){
		return carDriverSeats[carNumber].position;
	}
	public Vector3 getPassengerSeatPosition(int carNumber){
		return carPassengerSeats[carNumber].position;
	}
	public Transform getDriverSeat(int carNumber){
		return carDriverSeats[carNumber];
	}
	public Transform getPassengerSeat(int carNumber){
		return carPassengerSeats[carNumber];
	}
	public Vector3 getOutPositionDriver(int carNumber){
		return outPositionDriver[carNumber].position;
	}
	public Vector3 getOutPositionPassenger(int carNumber){
		return outPositionPassenger[carNumber].position;
	}

	// called when a new player joins so he/she sees all cars in the same place as the world/master has placed them.
	public void sendCarPositions(int pid){
		
		for (int i=0; i<cars.Length; i++){
			Transform car = cars [i];
			photonView.RPC("rpc_sendCarPos",PhotonTargets.Others, pid, i, car.position, car.rotation); // does not send my local car
		}
	}
	[RPC] void rpc_sendCarPos(int pid, int cn, Vector3 pos, Quaternion rot){

		if(!inRange(cars, cn)){
			return;
		}
		if(PhotonNetwork.player.ID == pid){ // if from master then only set for that player. Set from master client only.
			
			cars[cn].transform.position = pos;
			cars[cn].transform.rotation = rot;
		}
	}

	public void setCarPos(int carNumber, Vector3 pos, Quaternion rot){
		photonView.RPC("rpc_setCarPos",PhotonTargets.Others,  carNumber, pos, rot); 
	}
	[RPC] void rpc_setCarPos(int carNumber, Vector3 pos, Quaternion rot){
		if(!inRange(cars, carNumber)){
			return;
		}
		cars[carNumber].transform.position = pos;
		cars[carNumber].transform.rotation = rot;
	}



	public void setInputs(float lvert, float lhorz, float rvert, float rhorz, int carNumber){
		cars[carNumber].GetComponent<CarUserControl>().setInputs(lvert, lhorz, rvert, rhorz);
	}
	

	public int getCarNumber(string thename){
		int n=0;
		foreach(Transform zcar in cars){
			if(cars[n].gameObject.name == thename){
				return n;
			}
			n++;
		}
		return -1;
	} 

	public void updateNewPlayers(int pid){
		photonView.RPC("rpc_updateNewPlayers",PhotonTargets.Others,carplayers[0],carplayers[1],
		                               carplayers[2],carplayers[3],carplayers[4],cars[0].position,cars[1].position,
		                               Vector3.zero,
		                               Vector3.zero,
		                               Vector3.zero,
		                               cars[0].rotation,cars[1].rotation,
		                               Quaternion.identity,
		                               Quaternion.identity,
		                               Quaternion.identity,
		                               pid);
		
	}
	[RPC] void rpc_updateNewPlayers(int p0, int p1, int p2, int p3, int p4,
	                                Vector3 p0pos, Vector3 p1pos, Vector3 p2pos, Vector3 p3pos, Vector3 p4pos,
	                                Quaternion p0rot, Quaternion p1rot, Quaternion p2rot, Quaternion p3rot, Quaternion p4rot,
	                                int pid){

		if(PhotonNetwork.player.ID == pid){ // if from master then only set for that player. Set from master client only.
			dd ("rpc_updateNewPlayers...playerID" + pid + " I got player driver states from master client");
			carplayers[0] = p0;
			carplayers[1] = p1;
			carplayers[2] = p2;
			carplayers[3] = p3;
			carplayers[4] = p4;
			cars[0].position = p0pos;
			cars[1].position = p1pos;
			cars[0].rotation = p0rot;
			cars[1].rotation = p1rot;
		}
	}
	


	public void requestSeat(int pid, int carNumber){

		photonView.RPC("rpc_requestSeat",PhotonTargets.MasterClient, pid, carNumber);

	}
	[RPC] void rpc_requestSeat(int pid, int carNumber){

		if(!inRange(cars, carNumber) || !inRange(carplayers, carNumber) ||
		   !inRange(carDriverSeats, carNumber) || !inRange(carPassengerSeats, carNumber)){
			return;
		}

		string seatState = string.Empty;

		bool taken = false;
		bool takenpass = false;

		// find if playerID is occupying seat
		Transform[] zchilds;

		// driver seat
		zchilds = carDriverSeats[carNumber].GetComponentsInChildren<Transform>();
		foreach(Transform child in zchilds){
			if(child.gameObject.tag == "Player"){
				taken = true;
				break;
			}
		}
		
		//passenger seat
		zchilds = carPassengerSeats[carNumber].GetComponentsInChildren<Transform>();
		foreach(Transform child in zchilds){
			if(child.gameObject.tag == "Player"){
				takenpass = true;
				break;
			}
		}
		
		// set seating states, master client only -----
		if(!taken && !takenpass){ // open
			carplayers[carNumber] = 0;
		}
		if(taken && !takenpass){ // driving seat
			carplayers[carNumber] = 1;
		}
		if(!taken && takenpass){ // passenger seat
			carplayers[carNumber] = 3;
		}
		if(taken && takenpass){ // full
			carplayers[carNumber] = 2;
		}

		if(carplayers[carNumber] == 0){ // request driver seat
			seatState = "driving";
			carplayers[carNumber] = 1;
		}
		else if(carplayers[carNumber] == 1){ // request passenger seat
			carplayers[carNumber] = 2;
			seatState = "passenger";
		}
		else if(carplayers[carNumber] == 2){
			seatState = "full";
		}
		else if(carplayers[carNumber] == 3){ // request driving seat
			carplayers[carNumber] = 2;
			seatState = "driving";
		}



		photonView.RPC("rpc_reserveSeat",PhotonTargets.All, pid, carNumber, 
		   carplayers[0], carplayers[1], carplayers[2], carplayers[3], carplayers[4],
		               seatState, cars[carNumber].transform.position, cars[carNumber].transform.rotation);

	}
	[RPC] void rpc_reserveSeat(int pid, int carNumber, 
	                           int p0, int p1, int p2, int p3, int p4,
	                           string seatState, Vector3 cpos, Quaternion crot){
		if(!inRange(carplayers, carNumber)){
			return;
		}
		carplayers[0] = p0;
		carplayers[1] = p1;
		carplayers[2] = p2;
		carplayers[3] = p3;
		carplayers[4] = p4;

		dd ("RPC_reserveSeat playerID" + pid +" for car " + carNumber + " car seat state =" + carplayers[carNumber]  + " result=" + seatState);
		// All clients ------------
		if (PhotonNetwork.player.ID == pid){ // local player request
			GameManager.instance.OnResultRequestSeat(carNumber, seatState);
			

		}else { // other players
			if(seatState != string.Empty && seatState != "full"){
			}
		}
	}

	public void requestLeaveSeat(int pid, int carNumber, string origSeatState){
		photonView.RPC("rpc_requestLeaveSeat",PhotonTargets.MasterClient, pid, carNumber, origSeatState);
	}
	[RPC] void rpc_requestLeaveSeat(int pid, int carNumber, string origSeatState){

		if(!inRange(cars, carNumber) || !inRange(carplayers, carNumber)){
			return;
		}

		dd ("playerID" + pid + " request request leave seat carNumber=" + carNumber);

		if(origSeatState == "driving"){
			if(carplayers[carNumber]==2){ // full
				carplayers[carNumber] = 3; // passenger
			}
			else if(carplayers[carNumber]==1){ // drive seat
				carplayers[carNumber] = 0; // open
			}
			else { // we have some serious problem now
				
				dd ("cAR SEAT ERROR");
			}
		}
		else if(origSeatState == "passenger"){
			if(carplayers[carNumber] == 2){ // full
				carplayers[carNumber] = 1; 
			}
			else if(carplayers[carNumber]==3){ // passenger seat
				carplayers[carNumber] = 0; // open
			}
			else { // we have some serious problem now
				dd ("cAR SEAT ERROR");
			}
		}

		photonView.RPC("rpc_leaveSeat",PhotonTargets.All, pid, carNumber, carplayers[0], carplayers[1], carplayers[2], carplayers[3], carplayers[4], origSeatState, cars[carNumber].transform.position, cars[carNumber].transform.rotation);

	}
	[RPC] void rpc_leaveSeat(int pid, int carNumber, int p0, int p1, int p2, int p3, int p4, string origSeatState, Vector3 cpos, Quaternion crot){
		if(!inRange(cars, carNumber) || !inRange(carplayers, carNumber)){
			return;
		}
		carplayers[0] = p0;
		carplayers[1] = p1;
		carplayers[2] = p2;
		carplayers[3] = p3;
		carplayers[4] = p4;
		
		dd ("RPC_leaveSeat playerID" + pid + "  leave car " + cars[carNumber] + " car seat state =" + carplayers[carNumber] + " origstate=" + origSeatState);
		if (PhotonNetwork.player.ID == pid){ // to only local player
			dd ("RPC_leaveSeat ok I will call OnResultRequestLeaveSeat");
			GameManager.instance.OnResultRequestLeaveSeat(); // just ground the player
		}
		else if (origSeatState != string.Empty && origSeatState != "full"){
		}

	}

	public void stopCar(int carNumber){
		dd ("Stop car");
		photonView.RPC("rpc_stopCar", PhotonTargets.All, carNumber, cars[carNumber].transform.position, cars[carNumber].transform.rotation);
	}
	[RPC] void rpc_stopCar(int carNumber, Vector3 cpos, Quaternion crot){
		if(!inRange(cars, carNumber)){
			return;
		}
		dd ("rpc Stop car......................");
		cars[carNumber].transform.GetComponent<CarUserControl>().stopMove();
		cars[carNumber].transform.GetComponent<CarUserControl>().enabled = false;
		cars[carNumber].transform.position = cpos;
		cars[carNumber].transform.rotation = crot;
	}

	void dd (string msg){
	}

	private static bool inRange(System.Array arr, int index){
		return arr != null && index >= 0 && index < arr.Length;
	}

	/// <summary>
	/// Gets the playerID of the driver of this car
	/// </summary>
	/// <returns>playerID</returns>
	/// <param name="thecarNumber">carNumber of array element in cars[]</param>
	public int getPlayerIDdriver(int thecarNumber){

		bool foundit = false;
		int retPID = -1;


		Transform[] zchilds;
		zchilds = carDriverSeats[thecarNumber].GetComponentsInChildren<Transform>();

		foreach(Transform child in zchilds){
			if(child.gameObject.tag == "Player"){ // this is the player local game object
				foundit = true;
				retPID = child.GetComponent<PhotonView>().ownerId;break;
			}
		}
		
		if(foundit){
			return retPID;
		}
		return -1;

	}

	public int getPlayerIDpassenger(int thecarNumber){
		
		bool foundit = false;
		int retPID = -1;
		
		Transform[] zchilds;
		zchilds = carPassengerSeats[thecarNumber].GetComponentsInChildren<Transform>();
		
		foreach(Transform child in zchilds){
			if(child.gameObject.tag == "Player"){ // this is the player local game object
				foundit = true;
				retPID = child.GetComponent<PhotonView>().ownerId;break;// that is the pvid of the sender.
			}
		}
		
		if(foundit){
			return retPID;
		}
		return -1;
		
	}

	public void nofuelSound(int carNum){

		cars[carNum].GetComponent<carEffects>().playNofuel();
	}


	public void spawnCars(){

		for (int i=0; i<cars.Length; i++){
			Transform theCar = cars [i];
			// find a ramdom spawnpoint from the spawner manager
			Vector3 rpos = SpawnMan.instance.spawnCarPosition();
			theCar.position = rpos;
			theCar.Rotate(0, Random.Range(-180,180),0);
		}
	}
}
