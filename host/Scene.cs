// The scene a Unity scene file would hold, built in code in its plainest working form: one
// GameObject per screen and service with the game's real components, the hierarchy paths the code
// finds by name, the match objects and prefabs, and the inspector values. It holds no game logic:
// a button's OnClick list is the handlers the scene wires to it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scene
{
	public static readonly Dictionary<GameObject, List<Action>> Buttons = new Dictionary<GameObject, List<Action>>();

	static readonly List<GameObject> made = new List<GameObject>();

	public static IEnumerable<GameObject> All() { return made.Where(g => g != null); }

	// ------------------------------------------------------------------ building blocks

	static GameObject Go(string name, GameObject parent = null, bool ui = false)
	{
		GameObject go = ui ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
		if (parent != null) go.transform.SetParent(parent.transform, false);
		made.Add(go);
		return go;
	}

	static GameObject Prefab(string name)
	{
		GameObject go = Go(name);
		go.transform.SetParent(Engine.AssetRoot, false);
		return go;
	}

	static T Add<T>(GameObject go) where T : Component { return go.AddComponent<T>(); }

	static T Add<T>(GameObject parent, string name) where T : Component
	{
		return Go(name, parent, true).AddComponent<T>();
	}

	/// <summary>A screen: a UI object with its Panel (and an Animator for its transitions).</summary>
	static GameObject Screen(GameObject parent, string name)
	{
		GameObject go = Go(name, parent, true);
		Add<Animator>(go);
		Add<Panel>(go);
		return go;
	}

	/// <summary>A label whose English text is localised, as the scene's labels are.</summary>
	static Text Label(GameObject parent, string name, string english)
	{
		Text t = Add<Text>(parent, name);
		t.text = english;
		Add<LocalisationStringFinder>(t.gameObject);
		return t;
	}

	static GameObject Button(GameObject parent, string name, string label, params Action[] onClick)
	{
		GameObject go = Go(name, parent, true);
		Add<Button>(go);
		if (label != null) Label(go, "Label", label);
		Buttons[go] = onClick.ToList();
		return go;
	}

	static void OnClick(GameObject button, params Action[] onClick)
	{
		if (button.GetComponent<Button>() == null) Add<Button>(button);
		Buttons[button] = onClick.ToList();
	}

	static Action Show(Component screen) { return () => screen.GetComponent<Panel>().Transition("On"); }
	static Action Hide(Component screen) { return () => screen.GetComponent<Panel>().Transition("Off"); }

	static PanelNotifier Notifier(GameObject go, params (Component, string)[] transitions)
	{
		PanelNotifier n = Add<PanelNotifier>(go);
		foreach ((Component screen, string transition) in transitions)
		{
			n.transitions.Add(new PanelNotifier.PanelTransition { panel = screen.GetComponent<Panel>(), transition = transition });
		}
		return n;
	}

	static AnimationCurve Curve(params float[] timeValue)
	{
		Keyframe[] keys = new Keyframe[timeValue.Length / 2];
		for (int i = 0; i < keys.Length; ++i) keys[i] = new Keyframe(timeValue[2 * i], timeValue[2 * i + 1]);
		return new AnimationCurve(keys);
	}

	static TextAsset Data(string file)
	{
		return new TextAsset(File.ReadAllText(System.IO.Path.Combine(AppContext.BaseDirectory, "Data", file)));
	}

	static GameObject Pfx(string name)
	{
		GameObject p = Prefab(name);
		Add<ParticleSystem>(p);
		Add<Animator>(p);
		return p;
	}

	// ------------------------------------------------------------------ inspector defaults

	/// <summary>
	/// What Unity's deserialisation gives a component: empty strings, lists and arrays, serialisable
	/// objects created; and a blank placeholder of its type for an art or label reference left
	/// unset (prefab fields get a placeholder prefab, effects a particle system).
	/// </summary>
	static void Fill(object target, GameObject owner, string prefix = "")
	{
		for (Type t = target.GetType(); t != null && t.Assembly == typeof(GameData).Assembly; t = t.BaseType)
		{
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if (!(f.IsPublic || f.IsDefined(typeof(SerializeField), false)) || f.IsNotSerialized || f.IsInitOnly) continue;
				object value = f.GetValue(target);
				Type ft = f.FieldType;
				object filled = value;
				if (ft == typeof(string)) filled = value ?? string.Empty;
				else if (ft.IsArray) filled = value ?? Array.CreateInstance(ft.GetElementType(), 0);
				else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>))
				{
					filled = value ?? Activator.CreateInstance(ft);
					foreach (object item in (IList)filled) if (item != null && !(item is UnityEngine.Object) && !item.GetType().IsPrimitive && !item.GetType().IsEnum && !(item is string)) Fill(item, owner, prefix);
				}
				else if (typeof(UnityEngine.Object).IsAssignableFrom(ft))
				{
					if (!((UnityEngine.Object)value)) filled = Placeholder(ft, prefix + f.Name, owner) ?? value;
				}
				else if (ft.IsValueType && !ft.IsPrimitive && !ft.IsEnum && ft.Assembly == typeof(GameData).Assembly)
				{
					Fill(filled, owner, prefix + f.Name + ".");
				}
				else if (!ft.IsValueType && ft.IsSerializable && ft.Assembly == typeof(GameData).Assembly && !typeof(Delegate).IsAssignableFrom(ft))
				{
					filled = value ?? Activator.CreateInstance(ft);
					Fill(filled, owner, prefix + f.Name + ".");
				}
				f.SetValue(target, filled);
			}
		}
	}

	static UnityEngine.Object Placeholder(Type type, string field, GameObject owner)
	{
		string lower = field.ToLowerInvariant();
		if (type == typeof(GameObject))
		{
			if (lower.Contains("pfx") || lower.Contains("effects")) return Pfx(field);
			GameObject go = lower.Contains("prefab") ? Prefab(field) : Go(field, owner, owner.transform is RectTransform);
			if (lower.Contains("button")) Add<Button>(go);
			return go;
		}
		if (typeof(Component).IsAssignableFrom(type) && type.Assembly == typeof(GameObject).Assembly)
		{
			GameObject go = Go(field, owner, typeof(Graphic).IsAssignableFrom(type) || owner.transform is RectTransform);
			return type == typeof(RectTransform) ? go.AddComponent<RectTransform>() : type == typeof(Transform) ? go.transform : go.AddComponent(type);
		}
		if (type == typeof(Material)) return new Material((Shader)null);
		if (type == typeof(Shader) || type == typeof(Sprite) || type == typeof(Font) || type == typeof(Texture)) return (UnityEngine.Object)Activator.CreateInstance(type);
		if (typeof(ScriptableObject).IsAssignableFrom(type)) return (UnityEngine.Object)Activator.CreateInstance(type);
		return null;
	}

	static void FillAll()
	{
		HashSet<Component> done = new HashSet<Component>();
		for (bool more = true; more;)
		{
			more = false;
			foreach (GameObject go in made.ToArray())
			{
				foreach (Component c in go.GetComponents<Component>())
				{
					if (c.GetType().Assembly != typeof(GameData).Assembly || !done.Add(c)) continue;
					Fill(c, go);
					more = true;
				}
			}
		}
	}
}
