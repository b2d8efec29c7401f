/*
 * Links a water tile to the reflection and water-base components that render it, and tells both
 * whenever a camera is about to draw the tile, in the editor as well as in play mode.
 */
using UnityEngine;
[ExecuteInEditMode]
public class WaterTile : MonoBehaviour {
    public PlanarReflection reflection;
    public WaterBase waterBase;
 
    public void Start () 
	{
        AcquireComponents();
    }
 
    void AcquireComponents() 
	{
        // A tile with a parent searches only the parent; its own components are used only when it
        // is a root object.
        if(!reflection) {
            if(transform.parent) {
                reflection = transform.parent.GetComponent<PlanarReflection>();
            }else {
                reflection = transform.GetComponent<PlanarReflection>();
            }
        }
        if(!waterBase) {
            if(transform.parent) {
                waterBase = transform.parent.GetComponent<WaterBase>();
            }else {
                waterBase = transform.GetComponent<WaterBase>();
            }
        }
    }
     
    public void OnWillRenderObject() {
        if(reflection) {
            reflection.WaterTileBeingRendered (transform, Camera.current);
        }
        if(waterBase) {
            waterBase.WaterTileBeingRendered (transform, Camera.current);
        }
    }
}
