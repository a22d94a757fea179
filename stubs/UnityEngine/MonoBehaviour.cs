// Stand-ins for Unity's MonoBehaviour and AsyncOperation. MonoBehaviour is the script base class:
// its messages (Awake, OnEnable, Start, Update, FixedUpdate, LateUpdate, OnDisable, OnDestroy,
// OnApplication*) are found by reflection and sent by Engine.

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool awoken_;
		internal bool onEnableSent_;
		internal bool started_;
		internal bool registered_;
	}

	/// Stand-in for Unity's AsyncOperation (stand-in operations finish at once).
	public class AsyncOperation
	{
	}
}
