/*
 * A point of four floats (x, y, z, t) that converts to and from nested lists of numbers and to
 * Unity vectors. ToHash and Parse form the list round trip: ToHash writes one four-number list per
 * point, and Parse reads such lists back from a dictionary key.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace ScriptEngine
{
	[StructLayout(LayoutKind.Sequential, Size = 1)]
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public struct Point
	{
		public float x { get; set; }

		public float y { get; set; }

		public float z { get; set; }

		public float t { get; set; }

		public override string ToString()
		{
			return x + ", " + y + ", " + z + ", " + t;
		}

		public static List<object> ToHash(Point[] ps)
		{
			var l = new List<object>();
			// Null or empty input gives an empty list, not null.
			if(ps != null && ps.Length > 0){
				foreach(var p in ps){
					l.Add(new List<float>() {p.x,p.y,p.z,p.t});
				}
			}
			return l;
		}

		public static Point[] Parse(Dictionary<string, object> hash ,string key)
		{
			// A missing key, a null value, a non-list value or an empty list all give null rather
			// than an empty array.
			if(!hash.ContainsKey(key) || hash[key] == null){
				return null;
			}
			var points = hash[key] as List<object>;
			if(points == null || points.Count == 0){
				return null;
			}
			var ps = new Point[points.Count];
			for(var i=0; i<points.Count; i++){
				var p = points[i] as List<object>;
				// Entries that are not lists or hold fewer than three items are skipped and stay
				// all zeros.
				if(p == null || p.Count < 3){
					continue;
				}
				// Assigning through ps[i] changes the array element itself. A failed parse is
				// swallowed and keeps the parts already set, so a three-item entry [1,2,3] throws
				// on the fourth read and gives 1, 2, 3, 0.
				try {
					ps[i].x = float.Parse(p[0].ToString());
					ps[i].y = float.Parse(p[1].ToString());
					ps[i].z = float.Parse(p[2].ToString());
					ps[i].t = float.Parse(p[3].ToString());
				}
				catch{
					
				}
			}
			return ps;
		}

		public UnityEngine.Vector3 ToVector3()
		{
			return new UnityEngine.Vector3(x, y , z);
		}

		public static List<UnityEngine.Vector3> ToVector3s(Point[] points)
		{
			var l = new List<UnityEngine.Vector3>();
			foreach(var p in points){
				l.Add(p.ToVector3());
			}
			return l;
		}

		public UnityEngine.Vector4 ToVector4()
		{
			return new UnityEngine.Vector4(x, y , z, t);
		}
		
		public static List<UnityEngine.Vector4> ToVector4s(Point[] points)
		{
			var l = new List<UnityEngine.Vector4>();
			foreach(var p in points){
				l.Add(p.ToVector4());
			}
			return l;
		}
		
		/// <summary>
		/// Largest of x, y and z; t is ignored.
		/// </summary>
		public float MaxValue()
		{
			return UnityEngine.Mathf.Max(x, y , z);
		}
	}
}
