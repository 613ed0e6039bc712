// Stand-in for the camera image effects FXAA, SMAA and SSAOEffect and for CodeStage's
// Advanced FPS Counter: the app only switches them on and off.
using UnityEngine;

public class FXAA : MonoBehaviour
{
}

public class SMAA : MonoBehaviour
{
}

public class SSAOEffect : MonoBehaviour
{
}

namespace CodeStage.AdvancedFPSCounter
{
	public enum OperationMode { Disabled, Normal }

	public class AFPSCounter : MonoBehaviour
	{
		public static AFPSCounter Instance { get; private set; }

		public OperationMode OperationMode = OperationMode.Normal;

		void Awake()
		{
			Instance = this;
		}
	}
}
