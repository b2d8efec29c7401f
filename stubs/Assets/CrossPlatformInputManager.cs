// Stand-in for Unity Standard Assets' CrossPlatformInputManager (virtual input axes). It is a
// stand-in because the real assets can't be had here. Called members only: a value set here is
// what UnityEngine.Input.GetAxis returns for that axis name.
namespace UnityStandardAssets.CrossPlatformInput
{
	public static class CrossPlatformInputManager
	{
		public static void SetAxis(string name, float value)
		{
			StandIn.Engine.SetAxis(name, value);
		}
	}
}
