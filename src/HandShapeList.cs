/*
 * Keeps a static lookup of hand shape definitions by name, built from handDefs when Start runs,
 * and GetHandshape needs that to have happened. A name missing from the lookup logs an error and
 * returns the "c52" entry.
 */
using UnityEngine;
using System.Collections.Generic;

public class HandShapeList : MonoBehaviour
{
	public string lastUpdate;
		public HandShapeDef[] handDefs;
		Dictionary<string, HandShapeDef> handshapes;

		static HandShapeList instance;

		private void Start()
		{
				instance = this;
				DoStart();
		}
		public void DoStart()
		{
				handshapes = new Dictionary<string, HandShapeDef>();
				foreach(HandShapeDef def in handDefs)
				{
						// Dictionary.Add throws on a repeated name, so each def in handDefs needs
						// a distinct name.
						handshapes.Add(def.name, def);
				}
		}

		public static HandShapeDef GetHandshape(string name)
		{
				if(instance.handshapes.ContainsKey(name))
						return instance.handshapes[name];

				Debug.LogError("Missing handshape: "+name);
				return instance.handshapes["c52"];
		}
}
