// The small helper scripts and props, each run in the levels the way a scene would hold it.
using System;
using UnityEngine;
using Player;
using Xunit;

/// <summary>
/// Each test builds its objects through Levels.ExtendMain while the level loads, then steps frames
/// with Wait and checks the helper's effect on transforms, widgets, renderers or animator values.
/// </summary>
public class HelperScriptTests : GameTest
{
	/// <summary>
	/// Stores the callback that adds the test's objects under the level root, reloads level 0 so
	/// the callback runs, and waits one second of game time so Awake, Start and the first updates
	/// have passed before the test reads anything.
	/// </summary>
	static void Load(Action<GameObject> in_extend)
	{
		Levels.ExtendMain = in_extend;
		Application.LoadLevel(0);
		Wait(1f);
	}

	/// <summary>
	/// Adds a child named in_name under in_parent at in_pos and returns its component T, the way a
	/// scene would hold it.
	/// </summary>
	static T Make<T>(string in_name, Transform in_parent, Vector3 in_pos = default(Vector3)) where T : Component
	{
		return Levels.Child<T>(in_name, in_parent, in_pos);
	}

	/// <summary>
	/// The HUD is built inactive, so enabling it here, not the level load, is what starts the
	/// appear effect and the tween reset.
	/// </summary>
	[Fact]
	public void WidgetAppearsFromItsAnchorSideAndTweensReplayOnEnable()
	{
		GameObject hud = null;
		UISprite badge = null;
		TweenScale pulse = null;
		Load(root =>
		{
			hud = Levels.Child("Hud", root.transform);
			badge = Make<UISprite>("Badge", hud.transform, new Vector3(10f, 0f, 0f));
			badge.width = 100;
			badge.height = 40;
			badge.gameObject.AddComponent<WidgetAppear>();
			pulse = Make<TweenScale>("Pulse", hud.transform);
			pulse.to = 2f * Vector3.one;
			pulse.gameObject.AddComponent<ResetTweensOnActivate>();
			hud.SetActive(false);
		});
		hud.SetActive(true);
		Wait(0f);
		// WidgetAppear is expected to have put a new parent between the badge and the HUD and to
		// animate that parent instead of the badge.
		Transform wrap = badge.transform.parent;
		Assert.Equal("WidgetAppearParent", wrap.name);
		// The wrapper sits at the badge's left edge: the badge's x of 10 minus half its width of
		// 100 gives -40.
		Assert.Equal(-40f, wrap.position.x, 3);
		Assert.True(wrap.localScale.x < 0.1f);
		Assert.True(badge.alpha < 0.2f);
		float widest = 0f;
		// Sampling the scale over 15 frames catches the overshoot past 1 that the settled value no
		// longer shows.
		for (int i = 0; i < 15; ++i) { Wait(0f); widest = Mathf.Max(widest, wrap.localScale.x); }
		Assert.True(widest > 1.05f);
		Assert.Equal(1f, wrap.localScale.x, 3);
		Assert.Equal(1f, badge.alpha);
		// Once settled, the wrapper's offset is undone, so the badge is back at x 10.
		Assert.Equal(10f, badge.transform.position.x, 3);
		Assert.True(pulse.transform.localScale.x > 1.3f);

		// Toggling with no Wait in between checks that both resets happen at once on enable: the
		// wrapper goes back to 0.01 and alpha 0, and the pulse tween returns to its start scale of
		// 1.
		hud.SetActive(false);
		hud.SetActive(true);
		Assert.Equal(0.01f, wrap.localScale.x, 3);
		Assert.Equal(0f, badge.alpha);
		Assert.Equal(1f, pulse.transform.localScale.x, 3);
	}

	/// <summary>
	/// Resources are registered before the menu starts so that the loaders can find them by path.
	/// </summary>
	[Fact]
	public void MenuTexturesLoadWhileShownAndFollowTheLanguage()
	{
		Texture poster = new Texture { width = 300, height = 200 }, en = new Texture(), fr = new Texture();
		Engine.RegisterResource("UI/Poster", poster);
		Engine.RegisterResource("UI/Title_EN", en);
		Engine.RegisterResource("UI/Title_FR", fr);
		StartToMainMenu();
		Transform menu = Levels.MenuManager.transform;
		UIDynamicLoadTexture dynamic = Make<UIDynamicLoadTexture>("Poster", menu);
		dynamic.textureResourceToDynamicallyLoad = "UI/Poster";
		// With pixel-perfect loading the widget takes the texture's own size, hence the width of
		// 300.
		dynamic.pixelPerfectTextureToDynamicallyLoad = true;
		GameObject go = dynamic.gameObject;
		Wait(0f);
		Assert.Same(poster, dynamic.mainTexture);
		Assert.Equal(300, dynamic.width);
		// Hiding the widget unloads its texture, and with the static allowLoadDynamicTextures flag
		// off, showing it again loads nothing.
		go.SetActive(false);
		Assert.Null(dynamic.mainTexture);
		UIDynamicLoadTexture.allowLoadDynamicTextures = false;
		go.SetActive(true);
		Assert.Null(dynamic.mainTexture);

		UITexture title = Make<UITexture>("Title", menu);
		LoadTextureByLanguage byLanguage = title.gameObject.AddComponent<LoadTextureByLanguage>();
		// Every language other than English maps to the FR texture, and each size is ten times the
		// length of the language name, so "English" gives 70 and "Français" gives 80.
		foreach (string language in Levels.Languages)
			byLanguage.textures.Add(new TextureByLanguageData { language = language, texturePath = language == "English" ? "UI/Title_EN" : "UI/Title_FR", size = new Vector2(language.Length * 10, 40) });
		Wait(0f);
		Assert.Same(en, title.mainTexture);
		Assert.Equal(70, title.width);
		// These commands press menu buttons by name, and one step right selects Français.
		Program.Command("press OptionsButton");
		Program.Command("press LanguageRightButton");
		Wait(0.1f);
		Assert.Equal("Français", Localization.language);
		Assert.Same(fr, title.mainTexture);
		Assert.Equal(80, title.width);
		// A further step keeps the FR texture because every non-English entry uses the same path,
		// and the expected width of 80 means that language's name is also eight characters long.
		Program.Command("press LanguageRightButton");
		Wait(0.1f);
		Assert.Same(fr, title.mainTexture);
		Assert.Equal(80, title.width);
	}

	/// <summary>
	/// Only renderers that use materialFilter are tilted, so the rock, which has just the stone
	/// material, must keep its identity rotation.
	/// </summary>
	[Fact]
	public void VegetationTiltsWithTheCameraPitchAndCopiesFollowTheCamera()
	{
		Material leaves = new Material(Shader.Find("Diffuse")), stone = new Material(Shader.Find("Diffuse"));
		MeshRenderer bush = null, rock = null;
		Camera copy = null;
		Transform pointer = null, anchor = null;
		Load(root =>
		{
			AdjustVegetationToCameraAngle vegetation = Make<AdjustVegetationToCameraAngle>("Vegetation", root.transform);
			vegetation.materialFilter = leaves;
			vegetation.maxAngleDifference = 90f;
			bush = Make<MeshRenderer>("Bush", vegetation.transform);
			bush.sharedMaterials = new[] { stone, leaves };
			bush.transform.localEulerAngles = new Vector3(10f, 45f, 0f);
			rock = Make<MeshRenderer>("Rock", vegetation.transform);
			rock.sharedMaterial = stone;
			copy = Make<Camera>("OverlayCamera", root.transform);
			MatchOtherCamera match = copy.gameObject.AddComponent<MatchOtherCamera>();
			match.otherTransform = Levels.MainCamera.transform;
			match.otherCamera = Levels.MainCamera;
			anchor = Levels.Child("Anchor", root.transform, new Vector3(3f, 0f, 3f)).transform;
			pointer = Levels.Child("Pointer", root.transform).transform;
			MatchOtherTransform follow = anchor.gameObject.AddComponent<MatchOtherTransform>();
			follow.otherTransform = pointer;
			follow.matchingMode = MatchOtherTransform.MatchingMode.OtherTransformMatchesMyTransform;
		});
		Transform cam = Levels.MainCamera.transform;
		// The same checks run twice: first with the starting camera, then after the preset has
		// pitched it to 80 degrees.
		for (int pass = 0; pass < 2; ++pass)
		{
			// The expected tilt is half the angle between the camera's forward and Vector3.back,
			// subtracted from the bush's own pitch of 10 while its yaw of 45 is kept.
			float tilt = Vector3.Angle(Vector3.back, cam.forward) * 0.5f;
			Assert.True(Quaternion.Angle(Quaternion.Euler(10f - tilt, 45f, 0f), bush.transform.localRotation) < 0.1f);
			Assert.Equal(Quaternion.identity, rock.transform.localRotation);
			Assert.Equal(cam.position, copy.transform.position);
			Assert.Equal(cam.rotation, copy.transform.rotation);
			Assert.Equal(Levels.MainCamera.orthographicSize, copy.orthographicSize);
			cam.GetComponent<FollowCamera>().SetCameraPreset(new CameraPreset { useWorldLocationAndRotation = true, worldLocation = new Vector3(0f, 20f, 0f), worldRotation = new Vector3(80f, 0f, 0f), orthoCameraDistance = 12f });
			// 1.5 seconds gives the camera time to reach the preset before the second pass.
			Wait(1.5f);
		}
		// The copy takes the preset's orthoCameraDistance of 12 as its orthographic size.
		Assert.Equal(12f, copy.orthographicSize);
		// In OtherTransformMatchesMyTransform mode the anchor drives the pointer, so the pointer
		// lands on the anchor's (3, 0, 3).
		Assert.Equal(new Vector3(3f, 0f, 3f), pointer.position);
	}

	/// <summary>
	/// Colliders are laid along the camera's ray to the silhouette, and only the wall is meant to
	/// count as an obstruction.
	/// </summary>
	[Fact]
	public void SilhouetteFadesInWhileSomethingSolidHidesTheTarget()
	{
		GameObject silhouette = null, wall = null;
		var decoys = new GameObject[3];
		Load(root =>
		{
			silhouette = Levels.Child("Silhouette", root.transform, new Vector3(10f, 0f, 10f));
			silhouette.AddComponent<MeshRenderer>().material = new Material(Shader.Find("Diffuse"));
			ShowObjectIfObstructed show = Make<ShowObjectIfObstructed>("ObstructionCheck", root.transform);
			show.targetObject = silhouette;
			// Colliders on the Player and WorldOnTop layers are left out of the obstruction check.
			show.layersToIgnore = 1 << LayerMask.NameToLayer("Player") | 1 << LayerMask.NameToLayer("WorldOnTop");
			wall = Levels.Child("Wall", root.transform);
			wall.AddComponent<BoxCollider>().size = 2f * Vector3.one;
			wall.SetActive(false);
			// Decoy 0 becomes a trigger, decoy 1 is named Terrain and decoy 2 moves to WorldOnTop,
			// so each decoy differs in one way that must not count as a blocker.
			for (int i = 0; i < 3; ++i) decoys[i] = Make<BoxCollider>(i == 1 ? "Terrain" : "Decoy", root.transform).gameObject;
			Make<BoxCollider>("Behind", root.transform);
			decoys[0].collider.isTrigger = true;
			decoys[2].layer = LayerMask.NameToLayer("WorldOnTop");
		});
		Camera cam = Levels.MainCamera;
		Ray ray = cam.ScreenPointToRay(cam.WorldToScreenPoint(silhouette.transform.position));
		// far is the silhouette's distance along the ray, which puts the decoys at 0.2, 0.4 and
		// 0.6 of it, the wall at 0.8, and Behind at 1.5, beyond the target.
		float far = Vector3.Dot(silhouette.transform.position - ray.origin, ray.direction);
		for (int i = 0; i < 3; ++i) decoys[i].transform.position = ray.GetPoint(far * (0.2f + 0.2f * i));
		wall.transform.position = ray.GetPoint(far * 0.8f);
		GameObject.Find("Behind").transform.position = ray.GetPoint(far * 1.5f);
		Wait(0.1f);
		// With the wall inactive nothing in front counts, and Behind lies past the target, so the
		// silhouette stays hidden.
		Assert.False(silhouette.activeSelf);

		wall.SetActive(true);
		Wait(0.5f);
		Assert.True(silhouette.activeSelf);
		// After half a second of obstruction the silhouette is green at about half alpha, and one
		// second later it is fully opaque, so each fade takes about a second.
		Color c = silhouette.renderer.material.color;
		Assert.Equal(0f, c.r);
		Assert.Equal(1f, c.g);
		Assert.Equal(0.5f, c.a, 1);
		Wait(1f);
		Assert.Equal(1f, silhouette.renderer.material.color.a);

		// Clearing the view fades it out the same way, and it is deactivated only once that fade
		// has ended.
		wall.SetActive(false);
		Wait(0.5f);
		Assert.True(silhouette.activeSelf);
		Assert.Equal(0.5f, silhouette.renderer.material.color.a, 1);
		Wait(0.6f);
		Assert.False(silhouette.activeSelf);
	}

	/// <summary>
	/// FollowEnabledStatus copies the door's active state to the shadow and the inverse of it to
	/// the gap.
	/// </summary>
	[Fact]
	public void StateHelpersMirrorActivationForceTheLayerAndSetStatesOnAwake()
	{
		GameObject door = null, shadow = null, gap = null, glow = null, hidden = null;
		Renderer[] meshes = null;
		Load(root =>
		{
			door = Levels.Child("Door", root.transform);
			shadow = Levels.Child("DoorShadow", root.transform);
			gap = Levels.Child("DoorGap", root.transform);
			for (int i = 0; i < 2; ++i)
			{
				FollowEnabledStatus status = Make<FollowEnabledStatus>("Status" + i, root.transform);
				status.followee = door;
				status.follower = i == 0 ? shadow : gap;
				status.invertStatus = i == 1;
			}
			glow = Make<ForceToLayer>("Glow", root.transform).gameObject;
			glow.GetComponent<ForceToLayer>().layerName = "WorldOnTop";
			hidden = Make<SetActiveStateOnAwake>("Hidden", root.transform).gameObject;
			SetRendererStateOnAwake props = Make<SetRendererStateOnAwake>("Props", root.transform);
			MeshRenderer crate = Make<MeshRenderer>("Crate", props.transform);
			// The lid is a grandchild of Props, so the check also covers renderers below direct
			// children.
			meshes = new Renderer[] { crate, Make<MeshRenderer>("Lid", crate.transform) };
		});
		Assert.True(shadow.activeSelf);
		Assert.False(gap.activeSelf);
		Assert.Equal(LayerMask.NameToLayer("WorldOnTop"), glow.layer);
		Assert.False(hidden.activeSelf);
		Assert.All(meshes, r => Assert.False(r.enabled));

		door.SetActive(false);
		// Moving the glow to layer 0 by hand tests that ForceToLayer puts it back on WorldOnTop
		// within a frame.
		Solvino.Util.SetLayerRecursively(glow, 0);
		Wait(0f);
		Assert.False(shadow.activeSelf);
		Assert.True(gap.activeSelf);
		Assert.Equal(LayerMask.NameToLayer("WorldOnTop"), glow.layer);
		door.SetActive(true);
		Wait(0f);
		Assert.True(shadow.activeSelf);
		Assert.False(gap.activeSelf);
	}

	/// <summary>
	/// The models' local offsets are set after loading, the way an animation would move them, and
	/// each root is expected to take over that motion.
	/// </summary>
	[Fact]
	public void RootMotionMovesTheRootAndWasteTweensRunOnlyWhileVisible()
	{
		Transform walker = null, cart = null;
		SingleWaste potato = null;
		Load(root =>
		{
			walker = Levels.Child("Walker", root.transform, new Vector3(20f, 0f, 0f)).transform;
			cart = Levels.Child("Cart", root.transform, new Vector3(-20f, 0f, 0f)).transform;
			foreach (Transform t in new[] { walker, cart })
			{
				RootMotionForwarder forwarder = Make<RootMotionForwarder>("Model", t);
				forwarder.targetTransform = t;
				if (t == walker) forwarder.targetNavAgent = t.gameObject.AddComponent<NavMeshAgent>();
			}
			potato = ((GameObject)UnityEngine.Object.Instantiate(Levels.WastePrefab("Potato", CarryableType.Potato))).GetComponent<SingleWaste>();
			potato.transform.position = new Vector3(0f, 0f, 30f);
			TweenPosition bob = potato.transform.GetChild(0).gameObject.AddComponent<TweenPosition>();
			bob.to = Vector3.up;
			bob.style = UITweener.Style.PingPong;
		});
		// Each model moves 0.5 forward. After one frame its root has moved by 0.5 and the model is
		// back at zero, both for the walker with a NavMeshAgent and for the cart without one.
		foreach (Transform t in new[] { walker, cart }) t.GetChild(0).localPosition = new Vector3(0f, 0f, 0.5f);
		Wait(0f);
		Assert.Equal(new Vector3(20f, 0f, 0.5f), walker.position);
		Assert.Equal(new Vector3(-20f, 0f, 0.5f), cart.position);
		Assert.Equal(Vector3.zero, walker.GetChild(0).localPosition);

		Renderer mesh = potato.GetComponentInChildren<MeshRenderer>();
		UITweener tween = potato.GetComponentInChildren<UITweener>();
		// The waste prefab is expected to carry a VisibilityForwarder on its mesh, which turns the
		// tween on and off with the renderer.
		Assert.NotNull(mesh.GetComponent<VisibilityForwarder>());
		Assert.True(tween.enabled);
		mesh.enabled = false;
		Wait(0f);
		Assert.False(tween.enabled);
		mesh.enabled = true;
		Wait(0f);
		Assert.True(tween.enabled);
	}

	/// <summary>World.Villager's villager, as the subclass T.</summary>
	static T Villager<T>(string in_name, Vector3 in_pos) where T : Villager
	{
		// World.Villager builds a plain Villager. T is added beside it and given its name and
		// meshParent, then the plain component is destroyed at once so that the object holds only
		// the subclass.
		Villager plain = World.Villager(in_name, in_pos);
		T villager = plain.gameObject.AddComponent<T>();
		villager.villagerName = in_name;
		villager.meshParent = plain.meshParent;
		UnityEngine.Object.DestroyImmediate(plain);
		return villager;
	}

	[Fact]
	public void MonsterFatnessFollowsItsCyclerAndTheTankShowsOnlyWhileWelding()
	{
		Monster monster = null;
		Patenteuse welder = null;
		Load(root =>
		{
			monster = Villager<Monster>("Monster", new Vector3(30f, 0f, 30f));
			BlendShapeCycler cycler = Make<BlendShapeCycler>("Body", monster.transform);
			cycler.gameObject.AddComponent<SkinnedMeshRenderer>();
			// With a 4 second transition the weight changes by 25 per second.
			cycler.transitionDuration = 4f;
			welder = Villager<Patenteuse>("Patenteuse", new Vector3(-30f, 0f, 30f));
			Levels.Child("tank_", welder.meshParent);
			// The bone scale entry keeps tank_ at zero scale unless an animation state overrides
			// it.
			welder.boneScales.Add(new Character.BoneScale { targetBoneName = "tank_", targetScale = Vector3.zero });
			RuntimeAnimatorController c = welder.GetComponentInChildren<Animator>().runtimeAnimatorController;
			// The weld state lasts one second and then returns to Idle, which is the window in
			// which the tank must show.
			c.AddState("PatenteuseWeld", 1f);
			c.AddTransition("Any", "PatenteuseWeld", "Weld");
			c.AddTransition("PatenteuseWeld", "Idle", null);
		});
		// The animator's Fatness float is expected to track the body's first blend shape weight.
		Animator fat = monster.GetComponentInChildren<Animator>();
		SkinnedMeshRenderer body = monster.GetComponentInChildren<SkinnedMeshRenderer>();
		float start = body.GetBlendShapeWeight(0);
		Assert.Equal(start, fat.GetFloat("Fatness"), 2f);
		Wait(1.5f);
		// 1.5 seconds at 25 per second adds 37.5.
		Assert.Equal(start + 37.5f, body.GetBlendShapeWeight(0), 1f);
		Assert.Equal(start + 37.5f, fat.GetFloat("Fatness"), 2f);
		Wait(2f);
		// After 3.5 seconds a straight rise would reach start + 87.5, and 112.5 - start equals 200
		// minus that, the value after turning back at 100.
		Assert.Equal(112.5f - start, fat.GetFloat("Fatness"), 2f);

		Animator anim = welder.GetComponentInChildren<Animator>();
		Transform tank = welder.meshParent.Find("tank_");
		Assert.Equal(Vector3.zero, tank.localScale);
		// Both triggers must show the tank 0.2 seconds in and hide it again once the state has
		// ended.
		foreach (string trigger in new[] { "Weld", "FlailArms" })
		{
			anim.SetTrigger(trigger);
			Wait(0.2f);
			Assert.Equal(Vector3.one, tank.localScale);
			Wait(1f);
			Assert.Equal(Vector3.zero, tank.localScale);
		}
	}
}
