using UnityEngine;

public class CarUserControl : MonoBehaviour {
	public void setInputs(float lvert, float lhorz, float rvert, float rhorz){ }
	public void startMove(){ }
	public void stopMove(){ }
	public void remoteDriver(){ }
}
