// Stand-in for the Adjust SDK's Adjust component (com.adjust.sdk): prints that it started.
using System;
using UnityEngine;

namespace com.adjust.sdk
{
	public class Adjust : MonoBehaviour
	{
		void Awake()
		{
			Console.WriteLine("[analytics] Adjust start");
		}
	}
}
