/*
 * Moves a robot along a precomputed polyline path so that it rises into view and, later, retreats
 * back down, using a small state machine that advances once per frame. appear() and disappear()
 * only set request flags; mode 0 picks them up, mode 1 or 10 builds the path, and the shared block
 * at the end of Update slides the guided point along it with an ease-in, ease-out speed. When the
 * path is used up, mode 3 turns the robot to face away from the origin and mode 11 simply ends.
 * Each of them clears its request flag, so isAppeared and isDisappeared report completion. The
 * exit path starts at the current position and visits the entry path's points in reverse order.
 */
using UnityEngine;
using System.Collections.Generic;

public class MonthlyRobotMovable : MonoBehaviour {

	List<Vector3> pathPoints = new List<Vector3>();
	/// <summary>
	/// Entry i-1 is the length of the segment from point i-1 to point i; these entries sum to
	/// pathDistance, and getPathPoint walks them.
	/// </summary>
	List<float> pathDistanceCache = new List<float>();
	float pathDistance = 0.0f;
	float guidedPointDistance = 0.0f;
	Vector3 guidedPoint = Vector3.zero;

	Quaternion rotation = Quaternion.identity;
	float rotationTimeCount = 0;

	/// <summary>
	/// 0 is idle, 1 to 3 are the appear sequence and 10 to 11 are the disappear sequence.
	/// </summary>
	int mode;
	bool requestAppear;
	bool requestDisappear;

	void Update(){
		switch( mode ){
		// If both flags are set, appear is handled first.
		case 0:
			if(requestAppear){
				mode = 1;
			}else
			if(requestDisappear){
				mode = 10;
			}
			break;
		case 1:{
				// Every point is built in the local frame and then rotated -22.5 degrees about the
				// vertical axis.
				Quaternion rot = Quaternion.AngleAxis(-22.5f, Vector3.up);
				Vector3 waypoint = new Vector3( 0.0f, 0.5f, -(SceneSystem.DATA.getBaseAreaSize(0)/2+3) );

				pathPoints.Clear();
				pathDistance = 0.0f;
				pathDistanceCache.Clear();
				pathPoints.Add( rot * new Vector3(0.0f, -75.0f, -6.0f) );
				pathPoints.Add( rot * new Vector3(0.0f, -4.0f, -6.0f) );
				pathPoints.Add( rot * new Vector3(0.0f, -4.0f, waypoint.z) );
				// The angles 180 + 180/7*i for i from 0 to 7 span 180 to 360 degrees with radius
				// (0.5+4)/2 = 2.25 around the height -1.75, so i=0 gives height -4 and i=7 gives
				// 0.5. Because the sine is never positive over that range, the arc bulges up to
				// 2.25 below waypoint.z.
				for(int i=0;i<8;++i){
					float radius = (waypoint.y - -4.0f) / 2.0f;
					float radian = Mathf.Deg2Rad * (180.0f + (180.0f / 7.0f) * i);
					float x = (-4.0f + waypoint.y) / 2.0f + Mathf.Cos(radian) * radius;
					float z = waypoint.z + Mathf.Sin(radian) * radius;
					pathPoints.Add( rot * new Vector3(0.0f, x, z) );
				}
				pathPoints.Add( rot * new Vector3(0.0f, waypoint.y, waypoint.z) );
				// Segment lengths must be cached before getPathPoint is called, because it reads
				// them.
				for(int i=1;i<pathPoints.Count;++i){
					float distance = Vector3.Distance( pathPoints[i-1], pathPoints[i] );
					pathDistance += distance;
					pathDistanceCache.Add( distance );
				}
				guidedPoint = getPathPoint(0.0f);
				guidedPointDistance = 0.0f;
				transform.position = guidedPoint;
				transform.LookAt(new Vector3(0.0f, 0.0f, 0.0f), Vector3.up);

				mode ++;
			}
			break;
		case 2:
			// Waits until the shared movement block at the end of Update has consumed the whole
			// path.
			if(guidedPointDistance < pathDistance){
				break;
			}
			rotation = transform.rotation;
			rotationTimeCount = 0.0f;

			mode ++;
			break;
		case 3:
			rotationTimeCount += Time.deltaTime;
			if(rotationTimeCount < 1.0f){
				// A cosine from 180 to 360 degrees, remapped to the range 0 to 1, gives a smooth
				// ease in and out; for example, at 0.5 s the blend is 0.5.
				float blend = Mathf.Cos( Mathf.Deg2Rad * (180.0f + 180.0f * Mathf.InverseLerp(0.0f, 1.0f, rotationTimeCount)));
				blend = (blend + 1.0f) / 2.0f;
				transform.rotation = Quaternion.Lerp(
					rotation,
					Quaternion.LookRotation( transform.position, Vector3.up),
					blend
				);
			}else{
				transform.rotation = Quaternion.LookRotation( transform.position, Vector3.up);
				requestAppear = false;
				mode = 0;
				break;
			}
			break;

		case 10:{
				Quaternion rot = Quaternion.AngleAxis(-22.5f, Vector3.up);
				Vector3 waypoint = new Vector3( 0.0f, 0.5f, -(SceneSystem.DATA.getBaseAreaSize(0)/2+3) );

				pathPoints.Clear();
				pathDistance = 0.0f;
				pathDistanceCache.Clear();
				pathPoints.Add( transform.position );
				pathPoints.Add(rot * new Vector3(0.0f, waypoint.y, waypoint.z));
				// Counting down replays the arc from its top (height 0.5) back to its bottom (-4).
				for(int i=7;0<=i;--i){
					float radius = (waypoint.y - -4.0f) / 2.0f;
					float radian = Mathf.Deg2Rad * (180.0f + (180.0f / 7.0f) * i);
					float x = (-4.0f + waypoint.y) / 2.0f + Mathf.Cos(radian) * radius;
					float z = waypoint.z + Mathf.Sin(radian) * radius;
					pathPoints.Add( rot * new Vector3(0.0f, x, z) );
				}
				pathPoints.Add( rot * new Vector3(0.0f, -4.0f, waypoint.z) );
				pathPoints.Add( rot * new Vector3(0.0f, -4.0f, -6.0f) );
				pathPoints.Add( rot * new Vector3(0.0f, -75.0f, -6.0f) );

				for(int i=1;i<pathPoints.Count;++i){
					float distance = Vector3.Distance( pathPoints[i-1], pathPoints[i] );
					pathDistance += distance;
					pathDistanceCache.Add( distance );
				}
				guidedPoint = getPathPoint(0.0f);
				guidedPointDistance = 0.0f;
				transform.position = guidedPoint;

				mode ++;
			}
			break;
		case 11:
			if(guidedPointDistance < pathDistance){
				// Aims at a point 0.01 further along the path and turns toward it at up to 300
				// degrees per second.
				Vector3 targetPoint = getPathPoint( guidedPointDistance + 0.01f );
				rotation = Quaternion.LookRotation( targetPoint - transform.position, transform.up );
				transform.rotation = Quaternion.RotateTowards( transform.rotation, rotation, 300.0f * Time.deltaTime);
			}else{
				requestDisappear = false;
				mode = 0;
				break;
			}
			break;
		}
		// With more than 3 units left, the speed ramps from 0.1 to 15 over the first 3 units;
		// within the last 3 units it falls back toward 0.1. For example, after 1.5 units of a
		// 20-unit path, the blend is 0.5 and the speed is 7.55.
		if(guidedPointDistance < pathDistance){
			float speed = 0.0f;
			if(3.0f < pathDistance - guidedPointDistance){
				float blend = Mathf.InverseLerp(0.0f, 3.0f, guidedPointDistance);
				speed = Mathf.Lerp(0.1f, 15.0f, blend);
			}else{
				float blend = Mathf.InverseLerp(0.0f, 3.0f, pathDistance - guidedPointDistance);
				speed = Mathf.Lerp(0.1f, 15.0f, blend);
			}
			guidedPointDistance += speed * Time.deltaTime;
			// Clamping makes the robot stop exactly on the last point, and the guard above then
			// skips this block on later frames.
			if(pathDistance < guidedPointDistance){
				guidedPointDistance = pathDistance;
			}
			guidedPoint = getPathPoint( guidedPointDistance );
			transform.position = guidedPoint;
		}
	}

	/// <summary>
	/// Accumulates segment lengths until the requested distance falls inside a segment, then
	/// interpolates within it. With segments of 2 and 3, a distance of 3.5 lands in the second
	/// segment at blend 0.5; any distance past the end returns the last point.
	/// </summary>
	Vector3 getPathPoint(float distance){
		float d = 0.0f;
		for(int i=1;i<pathPoints.Count;++i){
			float distance_ = pathDistanceCache[i-1];
			if(distance < d + distance_){
				float blend = (distance - d) / distance_;
				return Vector3.Lerp(pathPoints[i-1], pathPoints[i], blend);
			}
			d += distance_;
		}
		return pathPoints[pathPoints.Count-1];
	}

	/// <summary>
	/// Places the robot straight at the path's end pose without touching mode or the request flags.
	/// </summary>
	public void appearImmediate(){
		Quaternion rot = Quaternion.AngleAxis(-22.5f, Vector3.up);
		Vector3 waypoint = new Vector3( 0.0f, 0.5f, -(SceneSystem.DATA.getBaseAreaSize(0)/2+3) );
		transform.position = rot * waypoint;
		transform.rotation = Quaternion.LookRotation( transform.position, Vector3.up);
	}

	public void appear(){
		requestAppear = true;
	}
	/// <summary>
	/// True once mode 3 has cleared the request, or when no appear is pending.
	/// </summary>
	public bool isAppeared(){
		return !requestAppear;
	}
	public void disappear(){
		requestDisappear = true;
	}
	public bool isDisappeared(){
		return !requestDisappear;
	}
}
