// Scene builders shared by the tests: objects as a "main" scene would hold them. Call them inside
// Levels.ExtendMain (they parent to Levels.GameplayRoot); each saved object gets a SavegameUniqueId, unique
// in its build and the same in a rebuild of the level (so a save loads back into it).
using UnityEngine;
using JaltaVan;
using Player;

public static class World
{
	static int s_NextId;
	static GameObject s_Root;

	/// <summary>An object under GameplayRoot with its SavegameUniqueId.</summary>
	public static GameObject Saved(string name, Vector3 position)
	{
		if (s_Root != Levels.GameplayRoot) { s_Root = Levels.GameplayRoot; s_NextId = 1000; }
		GameObject go = Levels.Child(name, Levels.GameplayRoot.transform, position);
		go.AddComponent<SavegameUniqueId>().uniqueId = s_NextId++;
		return go;
	}

	static SphereCollider Trigger(GameObject go, float radius)
	{
		SphereCollider trigger = go.AddComponent<SphereCollider>();
		trigger.isTrigger = true;
		trigger.radius = radius;
		trigger.center = new Vector3(0f, 0.5f, 0f);
		return trigger;
	}

	/// <summary>Taps on the object's collider reach its OnColliderTap (as the scene's ColliderTap does).</summary>
	static void Tappable(GameObject go)
	{
		go.AddComponent<ColliderTap>().target = go;
	}

	/// <summary>A villager: tag "Villager", a trigger sphere (its collider) and a small body, a kinematic
	/// rigidbody, a NavMeshAgent, HashIDs and an animated "Model" child with the Player's character controller.
	/// With no requirements it is a believer; set the fields before the level's first frame.</summary>
	public static Villager Villager(string name, Vector3 position, string followText = "")
	{
		GameObject go = Saved(name, position);
		go.tag = "Villager";
		Trigger(go, 1f);
		go.AddComponent<SphereCollider>().radius = 0.3f;
		go.AddComponent<Rigidbody>().isKinematic = true;
		NavMeshAgent agent = go.AddComponent<NavMeshAgent>();
		agent.speed = 4f;
		agent.stoppingDistance = 0.3f;
		go.AddComponent<HashIDs>();
		GameObject model = Levels.Child("Model", go.transform);
		model.AddComponent<Animator>().runtimeAnimatorController = Levels.CharacterController();
		Villager villager = go.AddComponent<Villager>();
		villager.villagerName = name;
		villager.meshParent = model.transform;
		villager.runningSpeed = 6f;
		villager.textOnFollowInnovator = followText;
		return villager;
	}

	/// <summary>A tappable waste pile (trigger radius 1.5) whose bits are a prefab of that type.</summary>
	public static WastePile WastePile(string name, Vector3 position, CarryableType type, int count)
	{
		GameObject go = Saved(name, position);
		Trigger(go, 1.5f);
		Tappable(go);
		Levels.Child<MeshRenderer>("Mesh", go.transform);
		WastePile pile = go.AddComponent<WastePile>();
		pile.carryableType = type;
		pile.wasteCount = count;
		pile.singleBitPrefab = Levels.WastePrefab(name + "Bit", type);
		return pile;
	}

	/// <summary>A loose, tappable carryable (a potato or peels) of that quantity.</summary>
	public static SingleWaste SingleWaste(string name, Vector3 position, CarryableType type, int quantity = 1)
	{
		GameObject go = Saved(name, position);
		Trigger(go, 0.5f);
		Tappable(go);
		Levels.Child<MeshRenderer>("Mesh", go.transform);
		SingleWaste waste = go.AddComponent<SingleWaste>();
		waste.carryableType = type;
		waste.quantity = quantity;
		return waste;
	}

	/// <summary>A storage area (trigger radius 2) with its indicator and trash pile children; closed until
	/// GameManager.SetCurrentStorage opens it.</summary>
	public static StorageArea Storage(string name, Vector3 position, int capacity, string marker = "", USSequencer whenFull = null)
	{
		GameObject go = Saved(name, position);
		Trigger(go, 2f);
		StorageArea storage = go.AddComponent<StorageArea>();
		storage.maxWaste = capacity;
		storage.progressionMarkerToSetWhenFull = marker;
		storage.sequenceToFireWhenFull = whenFull;
		storage.indicatorVisualsParent = Levels.Child("Indicator", go.transform);
		storage.trashPileParent = Levels.Child("TrashPile", go.transform);
		return storage;
	}

	/// <summary>A saved sequence of that length; add events with Levels.Event&lt;T&gt;(sequence.transform, time).</summary>
	public static USSequencer Sequence(string name, float duration = 1f)
	{
		USSequencer sequence = Saved(name, Vector3.zero).AddComponent<USSequencer>();
		sequence.Duration = duration;
		return sequence;
	}
}
