/*
 * Marks a tile with movement and defence values and finds which tile lies under a unit or a world
 * point by casting a box down onto the Map layer.
 */
using UnityEngine;
using System.Collections.Generic;
/*
 * マップを操作
 */

[RequireComponent(typeof(BoxCollider))]
public class Map: Token3D {
	public string NickName;
	private List<string> MoveTypeList = new List<string>() { "陸", "水", "空", "－" };
	[Range(0, 3)] public int MoveType;
	[Range(1, 9)] public int MoveCost = 1;
	[Range(0, 99)] public int DEF;
	[Range(0, 99)] public int AVO;
	public List<string> Option = new List<string>();

	public static Map GetMap(Unit3D unit) {
		return GetMap(unit.transform.position);
	}

	public static Map GetMap(string unitName) {
		Unit3D unit = UnitMgr.GetUnit(unitName, true);
		return GetMap(unit.transform.position);
	}

	/// <summary>
	/// Casts a 0.9-wide box down from 50 units above pos against only the Map layer. Returns the
	/// hit's Map component, or null when nothing is hit.
	/// </summary>
	public static Map GetMap(Vector3 pos) {
		var mask = 1 << LayerMask.NameToLayer("Map");
		var startPos = pos + Vector3.up * 50;
		Vector3 halfExtents = Vector3.one * 0.45f;
		
		RaycastHit hitInfo;
		if (Physics.BoxCast(
			startPos,
			halfExtents,
			Vector3.down,
			out hitInfo,
			Quaternion.identity,
			Mathf.Infinity,
			mask
		)) {
			return hitInfo.transform.GetComponent<Map>();
		}
		return null;
	}
}
