/*
 * Builds the two scenes in code and supplies the helpers that construct them. Register gives
 * EngineHost the layer names and a build callback per scene index, and Start calls it before
 * loading the main menu and running one frame. Objects are made with Go and named from field names
 * through Name; Add and Set attach components and fill their private fields by reflection, with
 * Convert adapting each value to the field's type. Placeholder art is cached per type and name in
 * _art, so repeated requests for one name share one object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// The two scenes as the engine would load them from their scene files, and the small helpers
/// that build them: named objects, components whose serialized fields are set by name, and
/// blank placeholder art.
/// </summary>
public static partial class Scenes
{
    /// <summary>
    /// Build indices: the main menu is 0 and the game 1, so loading the active index plus one goes
    /// from menu to game.
    /// </summary>
    public const int MainMenuIndex = 0, GameIndex = 1;

    public static void Register()
    {
        EngineHost.SetLayer(IgnoreRaycastLayer, "Ignore Raycast");
        EngineHost.SetLayer(PlayerLayer, "Player");
        EngineHost.SetLayer(EnemiesLayer, "Enemies");
        EngineHost.SetLayer(DamageableLayer, "Damageable");
        EngineHost.RegisterScene(MainMenuIndex, "MainMenu", BuildMainMenu);
        EngineHost.RegisterScene(GameIndex, "Game", BuildGame);
    }

    /// <summary>Registers the scenes, loads the main menu and runs its first frame (Start), as
    /// the player sees it before any input.</summary>
    public static void Start()
    {
        Register();
        EngineHost.LoadScene(MainMenuIndex);
        EngineHost.Step();
    }

    /// <summary>"_playButton" gives "PlayButton".</summary>
    public static string Name(string field)
    {
        // Leading underscores are dropped and the first letter upper-cased, e.g. "_musicSource"
        // gives "MusicSource"; a name made only of underscores throws at n[0].
        string n = field.TrimStart('_');
        return char.ToUpperInvariant(n[0]) + n.Substring(1);
    }

    public static Vector3 P(float x, float y, float z) => new Vector3(x, y, z);

    /// <summary>A new object under parent (a GameObject or a component of one) at a local position.</summary>
    public static GameObject Go(string name, object parent = null, Vector3 pos = default, bool active = true, int layer = 0)
    {
        var go = new GameObject(name);
        if (parent != null)
            go.transform.SetParent(Tr(parent), false);
        go.transform.localPosition = pos;
        go.layer = layer;
        // Deactivated last, after parent and layer are set; active is the default, so only false
        // needs a call.
        if (!active)
            go.SetActive(false);
        return go;
    }

    /// <summary>
    /// Accepts a GameObject or any Component; anything else throws InvalidCastException.
    /// </summary>
    public static Transform Tr(object o) => o is GameObject g ? g.transform : ((Component)o).transform;

    public static T Add<T>(object target, params object[] fields) where T : Component
    {
        var go = target as GameObject ?? ((Component)target).gameObject;
        return Set(go.AddComponent<T>(), fields);
    }

    /// <summary>Sets serialized fields by name, in pairs: "_field", value (base classes and
    /// auto-property backing fields included). Lists, arrays, pairs and GameObject/component
    /// references are converted to the field's type.</summary>
    public static T Set<T>(T target, params object[] fields)
    {
        // Fields come in name/value pairs; an odd count makes fields[i + 1] throw.
        for (int i = 0; i < fields.Length; i += 2)
        {
            string name = (string)fields[i];
            FieldInfo f = null;
            // Walks up the class chain with DeclaredOnly so private fields declared in a base
            // class are found too; the second lookup lets a property name reach an auto-property's
            // backing field.
            for (var t = target.GetType(); t != null && f == null; t = t.BaseType)
                f = t.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    ?? t.GetField($"<{name}>k__BackingField", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
            if (f == null)
                throw new MissingFieldException(target.GetType().Name, name);
            f.SetValue(target, Convert(fields[i + 1], f.FieldType));
        }
        return target;
    }

    static object Convert(object v, Type t)
    {
        // Null and values already of the field's type pass unchanged.
        if (v == null || t.IsInstanceOfType(v))
            return v;
        // A GameObject given for a component field becomes that component on it; if it has none,
        // this throws.
        if (v is GameObject g && typeof(Component).IsAssignableFrom(t))
            return g.GetComponent(t) ?? throw new InvalidCastException($"{g.name} has no {t.Name}");
        if (v is Component c && t == typeof(GameObject))
            return c.gameObject;
        // A component given for another component type is looked up on the same object; unlike the
        // GameObject case, a missing one gives null.
        if (v is Component c2 && typeof(Component).IsAssignableFrom(t))
            return c2.GetComponent(t);
        // A tuple such as ("Carrot", 2) becomes a SerializedPair with Key and Value each converted
        // to its type argument.
        if (v is ITuple p && t.IsGenericType && t.GetGenericTypeDefinition() == typeof(SerializedPair<,>))
        {
            var args = t.GetGenericArguments();
            return Set(Activator.CreateInstance(t), "Key", Convert(p[0], args[0]), "Value", Convert(p[1], args[1]));
        }
        if (v is IEnumerable e && v is not string)
        {
            // Element type comes from the array, or from the first generic argument for a list
            // such as List<Sprite>.
            var et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
            var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(et));
            foreach (var x in e)
                list.Add(Convert(x, et));
            // A list field takes the built List<>; an array field gets its items copied into a new
            // array of the same count.
            if (!t.IsArray)
                return list;
            var arr = Array.CreateInstance(et, list.Count);
            list.CopyTo(arr, 0);
            return arr;
        }
        // Anything else goes through ChangeType, e.g. int 3 for a float field becomes 3f.
        return System.Convert.ChangeType(v, t);
    }

    /// <summary>
    /// Groups values into one array so a whole list passes as a single pair value.
    /// </summary>
    public static object[] L(params object[] items) => items;

    static readonly Dictionary<string, Object> _art = new();

    /// <summary>A blank named placeholder (sprite, material, clip), one per name and type.</summary>
    public static T Art<T>(string name) where T : Object
    {
        // The type is part of the key, so a sprite and a clip with the same name stay separate,
        // e.g. "Sprite:ButtonSprite".
        string key = typeof(T).Name + ":" + name;
        // A destroyed cached object compares equal to null under Unity's Object equality, so it is
        // made again.
        if (!_art.TryGetValue(key, out var a) || a == null)
        {
            // AudioClip is made through its own constructor; other types through a constructor
            // taking the name.
            a = typeof(T) == typeof(AudioClip) ? new AudioClip(name) : (Object)Activator.CreateInstance(typeof(T), name);
            _art[key] = a;
        }
        return (T)a;
    }

    public static Sprite Spr(string field) => Art<Sprite>(Name(field));
    public static AudioClip Clip(string field) => Art<AudioClip>(Name(field));
    public static Material Mat(string field) => Art<Material>(Name(field));

    /// <summary>A UI object with an Image.</summary>
    public static Image Img(string field, object parent, string sprite = null, Vector3 pos = default, bool active = true)
    {
        var img = Add<Image>(Go(Name(field), parent, pos, active));
        // A null sprite name leaves the image without a sprite.
        img.sprite = sprite == null ? null : Spr(sprite);
        return img;
    }

    public static TMPro.TMP_Text Text(string field, object parent, string text = "", bool active = true)
    {
        var t = Add<TMPro.TextMeshProUGUI>(Go(Name(field), parent, default, active));
        t.text = text;
        return t;
    }

    /// <summary>A UI button with its Image and the hover/press/release sounds.</summary>
    public static Button Btn(string field, object parent, Vector3 pos = default)
    {
        var go = Go(Name(field), parent, pos);
        Add<Image>(go).sprite = Spr("ButtonSprite");
        var b = Add<Button>(go);
        Add<UISoundHandler>(go, "_downSound", Clip("DownSound"), "_upSound", Clip("UpSound"), "_hoverSound", Clip("HoverSound"));
        return b;
    }

    public static RectTransform Rect(string field, object parent, float w = 100, float h = 100, Vector3 pos = default, bool active = true)
    {
        var rt = Add<RectTransform>(Go(Name(field), parent, pos, active));
        rt.sizeDelta = new Vector2(w, h);
        return rt;
    }

    public static BoxCollider Box(object go, Vector3 size, Vector3 center = default, bool trigger = false)
    {
        var b = Add<BoxCollider>(go);
        b.size = size;
        b.center = center;
        b.isTrigger = trigger;
        return b;
    }

    public static SphereCollider Sphere(object go, float radius, bool trigger)
    {
        var s = Add<SphereCollider>(go);
        s.radius = radius;
        s.isTrigger = trigger;
        return s;
    }

    /// <summary>An object with an AudioSource.</summary>
    public static AudioSource Src(string field, object parent) => Add<AudioSource>(Go(Name(field), parent));

    /// <summary>AudioService with its music, game and UI sources.</summary>
    static GameObject AudioServiceObject()
    {
        var go = Go("AudioService");
        // Each source is a child named from its field, e.g. "MusicSource", and goes into the
        // matching field.
        Add<AudioService>(go, "_musicSource", Src("_musicSource", go), "_gameSource", Src("_gameSource", go), "_uiSource", Src("_uiSource", go));
        return go;
    }

    static Zenject.SceneContext Context(params Zenject.MonoInstaller[] installers)
    {
        // The context goes on the first installer's object, so at least one installer must be
        // given.
        var ctx = Add<Zenject.SceneContext>(installers[0]);
        ctx.Installers = new List<Zenject.MonoInstaller>(installers);
        return ctx;
    }
}
