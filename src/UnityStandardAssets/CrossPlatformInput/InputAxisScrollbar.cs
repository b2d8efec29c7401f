/*
 * Lets a UI scrollbar drive a named virtual input axis.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace UnityStandardAssets.CrossPlatformInput
{
    public class InputAxisScrollbar : MonoBehaviour
    {
       //add this script to a unity UI scrollbar component to drive virtual axes
        public string axis;  // The name of the axis to drive

        void Update()
        {
        }


        public void HandleInput(float value)
        {
            // Maps the scrollbar's 0 to 1 range onto -1 to 1, so 0.5 gives 0.
            CrossPlatformInputManager.SetAxis(axis, value*2 - 1);
        }
    }
}
