/*
 * Each LateUpdate puts this object back on the layer named in layerName, which Awake resolves
 * once.
 */
using UnityEngine;

public class ForceToLayer : MonoBehaviour {

	public string layerName;	
	private int layerNumber;

	void Awake()
	{
		layerNumber = LayerMask.NameToLayer(layerName);
	}

	void LateUpdate()
	{
		if(gameObject.layer != layerNumber)
		{
			gameObject.layer = layerNumber;
		}
	}
}
