// Stand-in for the standard assets' image effect BlurOptimized (UnityStandardAssets.ImageEffects): a camera component holding the blur settings; nothing is drawn here.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
	public class BlurOptimized : MonoBehaviour
	{
		[Range(0, 2)]
		public int downsample = 1;
		[Range(0.0f, 10.0f)]
		public float blurSize = 3.0f;
		[Range(1, 4)]
		public int blurIterations = 2;
		public Shader blurShader;
	}
}
