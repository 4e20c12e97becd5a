/*
 * Scales a visual object, and optionally a sphere trigger and a NavMesh obstacle, to how full a
 * storage area or waste pile is. Start records the inspector scale and radii as maximums and reads
 * the capacity. Update maps the current count between minScale and that maximum, and disables or
 * hides everything at zero.
 */
using UnityEngine;

public class WasteScale : MonoBehaviour
{
	public StorageArea			storageArea;
	public WastePile			wastePile;

	public GameObject			scaleObject;
	public SphereCollider		triggerToScale;
	public NavMeshObstacle		obstacleToScale;

	private int					minWasteBits = 0;
	private int					maxWasteBits = 100;

	private float				minScale = 0.25f;
	private float				maxScale = 1.0f;

	private float				baseTriggerRadius;
	private float				baseObstacleRadius;

	private void Start()
	{
		// The scale set in the inspector becomes the full-capacity scale; only the x component is
		// read.
		maxScale = scaleObject.transform.localScale.x;

		if( wastePile != null )
		{
			maxWasteBits = wastePile.wasteCount;
		}

		if( storageArea != null )
		{
			// When both are assigned, the storage area's maxWaste overrides the pile's starting
			// count.
			maxWasteBits = storageArea.maxWaste;
		}

		if( triggerToScale )
		{
			baseTriggerRadius = triggerToScale.radius;
		}

		if( obstacleToScale )
		{
			baseObstacleRadius = obstacleToScale.radius;
		}
	}

	private void Update()
	{
		// The storage area's count is used when it is assigned, otherwise the pile's.
		int wasteCount = storageArea != null ? storageArea.wasteCount : wastePile.wasteCount;
		if( wasteCount > 0 )
		{
			scaleObject.SetActive(true);

			// With 50 of 100 bits, fillFraction is 0.5 and scale is 0.5 * (max - 0.25) + 0.25; the
			// inspector scale is the maximum.
			float fillFraction = (float)(wasteCount - minWasteBits) / (float)(maxWasteBits - minWasteBits);
			fillFraction = Mathf.Clamp01(fillFraction);

			float currentScale = fillFraction * (maxScale - minScale) + minScale;
			// Work happens only on a change in scale; the empty branch sets the scale to zero, so
			// the first non-empty frame always differs and enables the colliders again.
			if( currentScale != scaleObject.transform.localScale.x )
			{
				scaleObject.transform.localScale = new Vector3(currentScale, currentScale, currentScale);

				if( triggerToScale )
				{
					triggerToScale.enabled = true;
					// Radii follow fillFraction, not currentScale: at 50 of 100 bits with a
					// maximum scale of 1 the mesh is at 0.625 but the trigger is at half its base
					// radius.
					triggerToScale.radius = baseTriggerRadius * fillFraction;
				}

				if( obstacleToScale )
				{
					obstacleToScale.enabled = true;
					obstacleToScale.radius = baseObstacleRadius * fillFraction;
				}
			}
		}
		else
		{
			if( triggerToScale )
			{
				triggerToScale.enabled = false;
			}
			
			if( obstacleToScale )
			{
				obstacleToScale.enabled = false;
			}

			scaleObject.SetActive(false);
			scaleObject.transform.localScale = Vector3.zero;
		}
	}
}
