/*
 * Static vector helpers: signed angles about the vertical axis, point-to-line and point-to-segment
 * distances, projection onto a line, a rotation that faces along a velocity, lookup of objects by
 * layer, and flattening onto the XZ plane.
 */
using UnityEngine;
using System.Collections.Generic;

namespace TalsaVan {
	public static class GUtil {
		public static float SignedAngle( Vector3 a, Vector3 b ) {
			float angle = Vector3.Angle( a, b );
			// Vector3.Angle gives 0 to 180 and the y of the cross product sets the sign. For
			// example, a forward and b right gives +90, and the reverse gives -90.
			return angle * Mathf.Sign( Vector3.Cross( a, b ).y );
		}
		
		public static float DistanceToLine( Ray ray, Vector3 point ) {
			return Vector3.Cross( ray.direction, point - ray.origin ).magnitude;
		}
		public static float PointToSegmentSqrt(Vector3 v, Vector3 w, Vector3 p) {
			float l2 = Vector3.SqrMagnitude(v - w);
			
			if (l2 == 0f) 
				return Vector3.SqrMagnitude(p - v);
			
			// t is the position of p's projection along the segment and is clamped to the ends.
			// For example, v (0,0,0), w (2,0,0) and p (1,1,0) give t 0.5 and a squared distance of
			// 1.
			float t = Vector3.Dot(p - v, w - v) / l2;
			
			if (t < 0f) 
				return Vector3.SqrMagnitude(p - v);
			
			if (t > 1f) 
				return Vector3.SqrMagnitude(p - w);
			
			Vector3 projection = v + t * (w - v);
			
			return Vector3.SqrMagnitude(p - projection);
		}

		public static Vector3 Projection(Vector3 v, Vector3 w, Vector3 p) {
			float l2 = Vector3.SqrMagnitude(v - w);
			
			if (l2 == 0f) 
				return v;
			
			// Unlike PointToSegmentSqrt, t is not clamped here, so the result can lie beyond v or
			// w.
			float t = Vector3.Dot(p - v, w - v) / l2;
			
			Vector3 projection = v + t * (w - v);
			
			return projection;
		}
		
		public static Quaternion FollowVelociy( Vector3 pos, Vector3 vel ) {
			Vector3 direction = pos + vel.normalized * 10;
			return Quaternion.LookRotation
				( direction - pos );
		}
		
		public static GameObject[] FindGameObjectsWithLayer( int layer ) {
			GameObject [] goArray = UnityEngine.Object.FindObjectsOfType( typeof( GameObject ) ) as GameObject[];
			List< GameObject > goList = new List< GameObject >();
			for( int i = 0; i < goArray.Length; i++ ) {
				if( goArray[ i ].layer == layer ) {
					goList.Add( goArray[ i ] );   
				}
			}
			// Returns null, not an empty array, when no object matches.
			if( goList.Count == 0 ) {
				return null;
			}
			return goList.ToArray();
		}
		
		public static Vector2 GetVector2( Vector3 v1 ) {
			return new Vector2( v1.x, v1.z );	
		}
	}
}
