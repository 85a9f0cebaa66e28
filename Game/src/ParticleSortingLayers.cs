/*
 * Applies the configured sorting layer name and order to the particle system's renderer once at
 * start.
 */
using UnityEngine;

public class ParticleSortingLayers : MonoBehaviour {

	public int orderInLayer;

	public string sortingLayerName = "Foreground";

	void Start () {
		GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingLayerName = sortingLayerName;
		GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingOrder = orderInLayer;
	}

}
