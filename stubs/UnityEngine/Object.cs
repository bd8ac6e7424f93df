// Stand-in for Unity 4's object model (UnityEngine.Object, Component, Transform, Behaviour, MonoBehaviour): no engine
// runs here, so FrameLoop calls the MonoBehaviour messages (Awake, Start, Update, LateUpdate) by reflection, as Unity
// would.
using System;

namespace UnityEngine
{
	/// <summary>
	/// == compares references; Unity's also equals null once destroyed.
	/// </summary>
	public class Object
	{
		public string name = "";
	}

	public class Component : Object
	{
		public GameObject gameObject;

		public Renderer renderer { get { return (Renderer)gameObject.GetComponent(typeof(Renderer)); } }
		public Transform transform { get { return gameObject.transform; } }

		public Component GetComponent(Type type) { return gameObject.GetComponent(type); }
	}

	// Where a GameObject stands; nothing here moves it but the game's own code.
	public class Transform : Component
	{
		public Vector3 position;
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
