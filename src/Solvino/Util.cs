using UnityEngine;
using System.Collections.Generic;

namespace Solvino
{
	/// <summary>
	/// Hierarchy, singleton and input-mode helpers shared by the game scripts.
	/// </summary>
	public static class Util
	{
		/// <summary>
		/// True once a joystick is connected, false again when the last one leaves.
		/// </summary>
		public static bool joystickInput = false;
		
		/// <summary>
		/// Detaches every child at once, so a layout in the same frame no longer sees them, then
		/// destroys them.
		/// </summary>
		public static void RemoveChildren(Transform in_parent)
		{
			List<Transform> children = new List<Transform>();
			foreach(Transform child in in_parent)
			{
				children.Add(child);
			}
			
			foreach(Transform child in children)
			{
				child.parent = null;
				Object.Destroy(child.gameObject);
			}
		}
		
		/// <summary>
		/// Depth-first search of the descendants of in_root for an exact name; null when none.
		/// </summary>
		public static Transform FindChildRecursive(Transform in_root, string in_name)
		{
			foreach(Transform child in in_root)
			{
				if(child.name == in_name)
				{
					return child;
				}
				
				Transform found = FindChildRecursive(child, in_name);
				if(found != null)
				{
					return found;
				}
			}
			return null;
		}
		
		/// <summary>
		/// The first T on in_transform or one of its parents, or null.
		/// </summary>
		public static T FindParentWithComponent<T>(Transform in_transform) where T : Component
		{
			for(Transform current = in_transform; current != null; current = current.parent)
			{
				T component = current.GetComponent<T>();
				if(component != null)
				{
					return component;
				}
			}
			return null;
		}
		
		public static void SetLayerRecursively(GameObject in_object, int in_layer)
		{
			in_object.layer = in_layer;
			foreach(Transform child in in_object.transform)
			{
				SetLayerRecursively(child.gameObject, in_layer);
			}
		}
		
		/// <summary>
		/// Hierarchy path of the component's object, such as "A/B/C", for log messages.
		/// </summary>
		public static string GetPath(Component in_component)
		{
			string path = in_component.name;
			for(Transform parent = in_component.transform.parent; parent != null; parent = parent.parent)
			{
				path = parent.name + "/" + path;
			}
			return path;
		}
		
		/// <summary>
		/// When io_instance is empty, takes the T already in the scene, or else instantiates the
		/// prefab at in_prefabPath in Resources and takes its T.
		/// </summary>
		public static T GetSingletonWithPrefab<T>(ref T io_instance, string in_prefabPath) where T : Component
		{
			if(io_instance == null)
			{
				io_instance = Object.FindObjectOfType(typeof(T)) as T;
			}
			
			if(io_instance == null)
			{
				GameObject instance = Object.Instantiate(Resources.Load(in_prefabPath)) as GameObject;
				io_instance = instance.GetComponent<T>();
			}
			
			return io_instance;
		}
		
		public static void SwitchToJoystickInput()
		{
			joystickInput = true;
		}
		
		public static void SwitchToTouchInput()
		{
			joystickInput = false;
		}
	}
}
