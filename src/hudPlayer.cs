/*
 * Drives the 3D player preview in the HUD. Awake sets up the animations: idle loops at half speed,
 * and a looping rifle-hold clip runs on a higher layer. setHoldItem shows the hand item whose name
 * matches the group and picks the matching animation. It skips the work when the group has not
 * changed.
 */
using UnityEngine;

public class hudPlayer : MonoBehaviour {
	

	public Transform playerModel;
	public Transform  topSpineBone;
	public GameObject[] handItems;
	public AnimationClip idleAnimation;
	public AnimationClip holdRifleDownAnimation;	
	private Animation playerAnimations;
	private string currentHandGroup = string.Empty;
	/// <summary>
	/// Starts as "x" so that the first setHoldItem call from Awake, with an empty group, is never
	/// skipped.
	/// </summary>
	private string lastHandGroup = "x";
	// Use this for initialization
	void Awake () {
		playerAnimations = playerModel.GetComponent<Animation>();
		dd ("set animations for hud player=" + playerAnimations);
		playerAnimations[idleAnimation.name].speed = 0.5f;
		playerAnimations[idleAnimation.name].wrapMode = WrapMode.Loop;
		playerAnimations[holdRifleDownAnimation.name].wrapMode = WrapMode.Loop;
		playerAnimations[holdRifleDownAnimation.name].layer = 2;
		// Limits the rifle clip to topSpineBone and the bones under it, so the upper body holds
		// the weapon while idle keeps playing on the rest.
		playerAnimations[holdRifleDownAnimation.name].AddMixingTransform(topSpineBone);	

		setHoldItem(string.Empty);
		playIdle();
	}
	
	public void playIdle () {
		playerAnimations.CrossFade(idleAnimation.name);
		dd ("should be playing hudplayer idle...");
	}
		
	public void playHoldWeapon () {
		playerAnimations.CrossFade(holdRifleDownAnimation.name);

	}
	
	public void showHudPlayer(){
		// Clearing the cached group forces a refresh for any held item. With an empty group, the
		// comparison still matches and nothing is redone.
		lastHandGroup = string.Empty;
		setHoldItem(currentHandGroup);
	}
	
	public void setHoldItem(string handgroup) {
		currentHandGroup = handgroup;
		dd ("hudplayer.setHoldItem currenthadngroup="+currentHandGroup + ", lasthandgroup="+lastHandGroup);
		if (currentHandGroup != lastHandGroup) {
			if (currentHandGroup == string.Empty) {
				//hold nothing, play idle animation
				playerAnimations.Stop(holdRifleDownAnimation.name);
				foreach (GameObject iitem in handItems) {
					iitem.GetComponent<Renderer>().enabled = false;
				}
				playIdle();
			} else {
				foreach (GameObject i in handItems) {
					dd ("compare " + i.name + "=" + currentHandGroup);
					if (i.name == currentHandGroup) {
						i.GetComponent<Renderer>().enabled = true;
					} else {
						i.GetComponent<Renderer>().enabled = false;
					}
				}
				if (currentHandGroup.StartsWith ("hand-gun")) {
					playHoldWeapon();
				} else {
					playerAnimations.Stop(holdRifleDownAnimation.name);
				}
			}
			lastHandGroup = currentHandGroup;
		}
	}
	
	void dd (string msg) {
	}
}
