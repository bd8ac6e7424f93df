// Stand-in for Unity 4's object model (UnityEngine.Object, Component, Behaviour, MonoBehaviour): no engine runs here,
// so FrameLoop calls the MonoBehaviour messages (Awake, Start, Update, LateUpdate) by reflection, as Unity would.
using System;

namespace UnityEngine
{
	public class Object
	{
		public string name = "";
	}

	public class Component : Object
	{
		public GameObject gameObject;

		public Renderer renderer { get { return (Renderer)gameObject.GetComponent(typeof(Renderer)); } }

		public Component GetComponent(Type type) { return gameObject.GetComponent(type); }
		public T GetComponent<T>() where T : Component { return gameObject.GetComponent<T>(); }
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		public bool started;
	}
}
