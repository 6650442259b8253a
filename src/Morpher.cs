/*
 * Morphs a mesh by weighted per-vertex deltas. Start gives the target object its own copy of
 * SourceMesh and checks every target. After 0.3 seconds, Update builds the deltas for one target
 * per frame. Once a pass finds all targets loaded, each frame checks the weights and, if any
 * changed, rebuilds vertices and normals from SourceMesh plus the weighted deltas. GetProgress
 * reports loading, and GetMorphUnit, ResetAll and Blend let callers set weights.
 */
using UnityEngine;
using System.Collections.Generic;

public class Morpher : MonoBehaviour {

	public Mesh SourceMesh;
	public Transform morphTarget;
	Mesh WorkingMesh;
	
	private int loadedHeads = 0;
	private int totalHeads = 0;
	
	public MorphUnit[] MorphTargets;
	
	
	private bool ReadyToRun = false;
	
	[HideInInspector]
	public bool isDummy = false;
	
	[System.Serializable]
	public class MorphUnit {
		
		public string Name;
		public Mesh Target;
		public float Weight;
		
		bool isLoaded = false;
		float lastWeight;
		
		BlendShape blend_Shape;
		
		
		public bool Loaded {
			get{ return isLoaded; }
			set{ isLoaded = value; }
		}
		
		public BlendShape blendShape {
			get { return blend_Shape; }
			set { blend_Shape = value; }
		}
		
		public bool hasChanged() {
			// Clamps the weight to 0..1 only when it changed, and reports the change once.
			if(Weight != lastWeight) {
				Weight = Mathf.Clamp01(Weight);
				lastWeight = Weight;
				return true;
			} else return false;
		}
	}
	
	// Use this for initialization
	void Start () {
		if(isDummy) {
			if(MorphTargets==null) return;
			foreach(MorphUnit mu in MorphTargets){
				mu.Target = null;
			}
			return;
		}
		
		totalHeads = MorphTargets.Length;
		
		// Reading m.mesh gives the object its own mesh instance, so deforming it leaves SourceMesh
		// intact. Without a MeshFilter, one is added and its mesh is handed to the skinned
		// renderer.
		MeshFilter m = (morphTarget.GetComponent("MeshFilter") as MeshFilter);
		if(m != null) {
			m.sharedMesh = SourceMesh;
			WorkingMesh = m.mesh;
		} else {
			SkinnedMeshRenderer skin = (morphTarget.GetComponent("SkinnedMeshRenderer") as SkinnedMeshRenderer);
			m = morphTarget.gameObject.AddComponent<MeshFilter>();
			m.sharedMesh = SourceMesh;
			WorkingMesh = m.mesh;
			skin.sharedMesh = WorkingMesh;
		}
		
		int baseVertexCount = SourceMesh.vertexCount;
		// A missing target or a vertex count mismatch stops setup with a log message and disables
		// the morpher, so Update never loads the targets.
		foreach(MorphUnit morph in MorphTargets) {
			if(morph.Target==null) {
				Debug.Log(morph.Name+" has not been assigned.");
				enabled = false;
				return;
			}
			if(morph.Target.vertexCount!=baseVertexCount) {
				Debug.Log (morph.Name+" has a different ammount of vertices than the basis");
				enabled = false;
				return;
			}
		}
		
		ReadyToRun = false;
	}
	
	// Update is called once per frame
	void Update () {
		if(isDummy) return;
		
		
		if(ReadyToRun) {
			bool somethingChanged = false;
			foreach(MorphUnit morph in MorphTargets) {
				// hasChanged is called first so every unit records its weight, even after another
				// unit has already reported a change.
				somethingChanged = morph.hasChanged() || somethingChanged;
			}
			
			if(somethingChanged) CalculateMorph();
			
		} else if(Time.time>0.3f) {
			bool allLoaded = true;
			foreach(MorphUnit morph in MorphTargets) {
				if (!morph.Loaded) {
					morph.blendShape = new BlendShape();
					
					//primeiro calculamos as diferenças do teste em relação ao mesh original
					Vector3 [] originalVertices = WorkingMesh.vertices,
					newVertices = morph.Target.vertices;
					
					Vector3 [] originalNormals = WorkingMesh.normals,
					newNormals = morph.Target.normals;
					
					
					// Only vertices that differ are stored, so a target that touches few vertices
					// costs little in CalculateMorph.
					for(int c = 0; c < morph.Target.vertexCount; c++){
						if(originalVertices[c] != newVertices[c]) {
							BlendShapeVertex vertex = new BlendShapeVertex();
							
							vertex.originalIndex = c;
							
							vertex.position = newVertices[c]-originalVertices[c];
							vertex.normal = newNormals[c]-originalNormals[c];
							
							morph.blendShape.vertices.Add(vertex);
						}
					}
					loadedHeads++;
					morph.Loaded = true;
					allLoaded = false;
					// Loads one target per frame: with four targets, loading takes four frames and
					// the fifth sets ReadyToRun.
					break;
				}
			}
			if(allLoaded) ReadyToRun = true;
		}
	}
	
	public float GetProgress() {
		// Three of four loaded gives 0.75; with no targets it is 0/0, which is NaN.
		return (float)loadedHeads / (float)totalHeads;
	}
	
	void CalculateMorph() {
		
		// Starting from SourceMesh on every call stops results from stacking; units at weight 0
		// are skipped.
		Vector3[] newVertices = SourceMesh.vertices;
		Vector3[] newNormals = SourceMesh.normals;
		
		foreach(MorphUnit m in MorphTargets) {
			if(m.Weight>0) {
				foreach(BlendShapeVertex v in m.blendShape.vertices) {
					newVertices[v.originalIndex] += v.position*m.Weight;
					newNormals[v.originalIndex] += v.normal*m.Weight;
				}
			}
		}
		
		WorkingMesh.vertices = newVertices;
		WorkingMesh.normals = newNormals;
		
		WorkingMesh.RecalculateBounds();
	}
	public MorphUnit GetMorphUnit(string name) {
		foreach(MorphUnit mu in MorphTargets) {
			// Returns the first unit with exactly that name, or null.
			if(mu.Name == name) return mu;
		}
		return null;
	}
	
	public void ResetAll () {
		foreach(MorphUnit mu in MorphTargets){
			mu.Weight = 0;
		}
	}
	public void Blend(Dictionary<string, float> values, float blend) {
		foreach(MorphUnit mu in MorphTargets){
			// Names missing from values move toward 0. For example, weight 0.2 with target 1 and
			// blend 0.5 gives 0.6.
			float newVal = (values.ContainsKey(mu.Name))?
				values[mu.Name] : 0;
			mu.Weight = Mathf.Lerp(mu.Weight, newVal, blend);
		}
	}
}

public class BlendShape {
	public List<BlendShapeVertex> vertices = new List<BlendShapeVertex>();
}
public class BlendShapeVertex {
	public int originalIndex;
	public Vector3 position;
	public Vector3 normal;
}
