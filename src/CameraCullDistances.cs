using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 	This class sets distances for layers that need to be drawn in the background.
/// </summary>
[RequireComponent(typeof(Camera))]
public class CameraCullDistances : MonoBehaviour {
	//=========================================================================
	//	Layer Class
	//=========================================================================
	[System.Serializable]
	public class Layer {
		public string _LayerName;
		public float _FarDistance = 100;
	}
	
	//=========================================================================
	//	Attributes 
	//=========================================================================
	public List<Layer> _Layers = new List<Layer>();
	
	Camera	_camera;
	
	//=========================================================================
	//	Cycle Methods 
	//=========================================================================
	void Awake() { _camera = camera; }
	void Start() {
		// Works on a copy because the array has to be assigned back to the camera to take effect.
		var cullDistances = _camera.layerCullDistances.Clone() as float[];
		print(string.Format("Distance Length:{0}", cullDistances.Length));

		int layer = 0;
		foreach (var l in _Layers) {
			if (l == null || string.IsNullOrEmpty(l._LayerName)) continue;
			
			// An unknown layer name is skipped; the other distances still apply.
			if ((layer = LayerMask.NameToLayer(l._LayerName)) < 0 || layer >= 32) continue;
			
			// With duplicate names the later entry wins.
			cullDistances[layer] = l._FarDistance;
		}
		_camera.layerCullDistances = cullDistances;
	}
}
