// Stand-in for the VGuard Java plug-in's fraud check that VgPlugin.CheckFraudInfo reaches: this host reports nothing to check.
using System;
using UnityEngine;

namespace AndroidStandIns
{
	[JavaStandIn("com.voltage.vg.u.y")]
	public class VGuardCheck
	{
		public void e(object activity, string dlPath, string errorPath, string keystorePrint)
		{
			Console.WriteLine("[device] fraud check: nothing found");
		}
	}
}
