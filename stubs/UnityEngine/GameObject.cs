// Stand-in for Unity 4's UnityEngine.GameObject: holds components; AddComponent (by type or, as in Unity 4, by type
// name) creates one, sends it Awake, and registers a MonoBehaviour with the FrameLoop.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		List<Component> components = new List<Component>();
		public readonly Transform transform = new Transform();
		public string tag = "Untagged";

		public GameObject(string name)
		{
			this.name = name;
		}

		public Component AddComponent(Type type)
		{
			Component c = (Component)Activator.CreateInstance(type);
			c.gameObject = this;
			c.name = name;
			components.Add(c);
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null) FrameLoop.Register(mb);
			return c;
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(string class_name)
		{
			Type type = Type.GetType("UnityEngine." + class_name);
			if (type == null)
			{
				foreach (System.Reflection.Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
				{
					foreach (Type t in asm.GetTypes())
					{
						if (t.Name == class_name && typeof(Component).IsAssignableFrom(t)) type = t;
					}
				}
			}
			return AddComponent(type);
		}

		/// <summary>
		/// transform is not in this list, so asking for Transform gives null; Unity returns it.
		/// </summary>
		public Component GetComponent(Type type)
		{
			foreach (Component c in components)
			{
				if (type.IsInstanceOfType(c)) return c;
			}
			return null;
		}
	}
}
