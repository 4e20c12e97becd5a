using UnityEngine;
using Solvino;

public class ShowObjectIfObstructed : MonoBehaviour
{
	public GameObject targetObject;
	public float approachSpeed = 1;
	public LayerMask layersToIgnore;
	float alpha;

	// Use this for initialization
	void Start()
	{
		// Runs once immediately so the target's visibility is right on the first frame.
		Update();
	}

	// Update is called once per frame
	void Update()
	{
		bool wantVisible = false;

		if (Camera.main != null)
		{
			// The ray is cast from the camera through the target's screen position and ends at the
			// target, so any solid hit between reveals it.
			Ray ray = Camera.main.ScreenPointToRay(Camera.main.WorldToScreenPoint(targetObject.transform.position));

			RaycastHit[] hits = Physics.RaycastAll(ray, Vector3.Distance(ray.origin, targetObject.transform.position));

			foreach (RaycastHit item in hits)
			{
				if(!item.collider.isTrigger  &&
                   item.collider.name != "Terrain" &&
				   ((1 << item.collider.gameObject.layer) & layersToIgnore) == 0)
				{
					wantVisible = true;
					break;
				}
			}
		}

		// Alpha fades towards 0 or 1 at approachSpeed per second; the target is hidden only once
		// alpha reaches 0.
		alpha = MathUtil.Approach(alpha, wantVisible ? 1 : 0, Time.deltaTime * approachSpeed);

		bool isVisible = (alpha > 0);

		if(targetObject.activeSelf != isVisible)
		{
			targetObject.SetActive(isVisible);
		}

		if(isVisible)
		{
			// Writing material only on change avoids allocating a new colour every frame.
			if(targetObject.renderer.material.color.a != alpha)
			{
				targetObject.renderer.material.color = new Color(0, 1, 0, alpha);
			}
		}

	}
}
