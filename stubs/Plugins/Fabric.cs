// Stand-in for the Fabric / Crashlytics SDK's start-up components (FabricInit, CrashlyticsInit): they print that they started.
using System;
using UnityEngine;

namespace Fabric.Internal
{
	public class FabricInit : MonoBehaviour
	{
		void Awake()
		{
			Console.WriteLine("[analytics] Fabric init");
		}
	}
}

namespace Fabric.Internal.Crashlytics
{
	public class CrashlyticsInit : MonoBehaviour
	{
		void Awake()
		{
			Console.WriteLine("[analytics] Crashlytics init");
		}
	}
}
