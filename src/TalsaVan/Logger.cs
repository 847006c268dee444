/*
 * Logs a timestamped line naming the calling type and method, followed by the arguments joined by
 * commas. Calls compile only when DEBUG_BUILD is defined, and they return at once while the
 * profiler is enabled.
 */
using System;
using System.Diagnostics;
using System.Text;
using System.Reflection;
using UnityEngine;

namespace TalsaVan {
	public static class Logger {
		static StringBuilder sb = new StringBuilder(256);
		
		[Conditional("DEBUG_BUILD")]
		public static void Out(params string[] list) {
			if(UnityEngine.Profiler.enabled)
				return;

			StackTrace st = new StackTrace();
			// Frame 1 is the method that called Out.
			StackFrame sf = st.GetFrame(1);
			MethodBase mb = sf.GetMethod();
			
			sb.Remove(0, sb.Length);
			for(int i=0; i<list.Length; ++i)
			{
				if(i != 0)
					sb.Append(", ");
				sb.Append(list[i]);
			}
			UnityEngine.Debug.Log(DateTime.Now.ToString("HH:mm:ss.ff") + ", " + sf.GetMethod().DeclaringType.Name + ", " + mb.Name + ", " + sb.ToString());
		}
	}
}
