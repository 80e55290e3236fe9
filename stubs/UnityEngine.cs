// Stand-in for the Unity engine's core (UnityEngine), with only the members that the game's scripts
// and the example host call. There is no physics, rendering, hierarchy or sound: objects keep their
// state, SceneManager.RunFrame gives behaviours their Start, Update and coroutines, and effects that
// no object's state shows are printed, one line each.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine {

    public record struct Vector2(float x, float y);

    public record struct Vector3(float x, float y, float z) {
        public float magnitude => MathF.Sqrt(x * x + y * y + z * z);

        public override string ToString() {
            return "(" + x + ", " + y + ", " + z + ")";
        }
    }

    // Keeps the rotation as Euler angles; nothing here needs it as a real quaternion.
    public record struct Quaternion(Vector3 eulerAngles) {
        public static Quaternion identity => default;
    }

    public record struct Color(float r, float g, float b, float a) {
        public static Color white => new Color(1, 1, 1, 1);
        public static Color green => new Color(0, 1, 0, 1);
    }

    public class Object {
        public string name;

        public static void Destroy(Object obj) {
            SceneManager.objects.Remove(obj as GameObject);
        }

        // Clones the object with its components into the scene, as Unity does with a prefab
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation) {
            GameObject clone = new GameObject(original.name + "(Clone)") { tag = original.tag };
            clone.components.Clear();
            foreach (Component component in original.components) {
                Component copy = (Component)component.MemberwiseClone();
                copy.gameObject = clone;
                clone.components.Add(copy);
            }
            clone.transform.position = position;
            clone.transform.rotation = rotation;
            return clone;
        }
    }

    public class GameObject: Object {
        public string tag = "Untagged";
        public bool activeSelf { get; private set; } = true;
        // With no hierarchy here, an object is active in the hierarchy when it is active itself
        public bool activeInHierarchy => activeSelf;
        public Transform transform => GetComponent<Transform>();
        internal readonly List<Component> components = new List<Component>();

        // A prefab is made with inScene false: it stays out of the scene, and only its clones enter it
        public GameObject(string name, bool inScene = true) {
            this.name = name;
            AddComponent<Transform>();
            if (inScene) {
                SceneManager.objects.Add(this);
            }
        }

        // Finds active scene objects only, as Unity does
        public static GameObject Find(string name) {
            return SceneManager.objects.FirstOrDefault(o => o.activeSelf && o.name == name);
        }

        public static GameObject[] FindGameObjectsWithTag(string tag) {
            return SceneManager.objects.Where(o => o.activeSelf && o.tag == tag).ToArray();
        }

        public T AddComponent<T>() where T: Component, new() {
            T component = new T { gameObject = this };
            components.Add(component);
            (component as MonoBehaviour)?.Call("Awake");
            return component;
        }

        public T GetComponent<T>() {
            return components.OfType<T>().FirstOrDefault();
        }

        public T[] GetComponents<T>() {
            return components.OfType<T>().ToArray();
        }

        public void SetActive(bool value) {
            activeSelf = value;
        }

        // Calls the method on each behaviour of this object that has it, with the value if one is given
        public void SendMessage(string methodName, object value = null) {
            bool received = false;
            foreach (MonoBehaviour behaviour in GetComponents<MonoBehaviour>()) {
                received |= behaviour.Call(methodName, value);
            }
            if (!received) {
                throw new MissingMethodException("SendMessage " + methodName + " has no receiver on " + name);
            }
        }
    }

    public class Component: Object {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() {
            return gameObject.GetComponent<T>();
        }

        internal new object MemberwiseClone() {
            return base.MemberwiseClone();
        }
    }

    // With no parents here, local space is world space
    public class Transform: Component {
        public Vector3 position;
        public Quaternion rotation;
        public Vector3 localPosition { get => position; set => position = value; }
        public Quaternion localRotation { get => rotation; set => rotation = value; }
        public Vector3 localEulerAngles { get => rotation.eulerAngles; set => rotation = new Quaternion(value); }
    }

    public class RectTransform: Transform {
        public Vector2 anchoredPosition;
    }

    public class Behaviour: Component {
        public bool enabled = true;
    }

    public class MonoBehaviour: Behaviour {
        internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine) {
            Coroutine coroutine = new Coroutine { owner = this, routine = routine };
            coroutine.Step();
            return coroutine;
        }

        // Calls the method if this behaviour has it, and says whether it had
        internal bool Call(string methodName, object value = null) {
            MethodInfo method = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (method == null) {
                return false;
            }
            object[] arguments = method.GetParameters().Length == 0 ? null : new[] { value };
            method.Invoke(this, BindingFlags.DoNotWrapExceptions, null, arguments, null);
            return true;
        }
    }

    public class Coroutine {
        internal static readonly List<Coroutine> running = new List<Coroutine>();
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        // A plain yield waits for a later frame; WaitForSeconds also for this much scaled time
        int frame;
        double resumeAt;

        internal bool ready => Time.frameCount > frame && Time.scaledTime >= resumeAt;

        // Runs the routine to its next yield
        internal void Step() {
            running.Remove(this);
            if (routine.MoveNext()) {
                frame = Time.frameCount;
                resumeAt = Time.scaledTime + ((routine.Current as WaitForSeconds)?.seconds ?? 0);
                running.Add(this);
            }
        }
    }

    public class WaitForSeconds {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) {
            this.seconds = seconds;
        }
    }

    public static class Time {
        public static float timeScale = 1;
        internal static double scaledTime;
        internal static int frameCount;
    }

    public static class Random {
        static readonly System.Random generator = new System.Random();

        public static int Range(int min, int max) {
            return generator.Next(min, max);
        }
    }

    public class Material: Object {
        public Material(string name) {
            this.name = name;
        }
    }

    public class Renderer: Component {
        Material[] kept = new Material[0];

        // Gives back a copy, as Unity does; assigning replaces them all
        public Material[] materials { get => (Material[])kept.Clone(); set => kept = (Material[])value.Clone(); }
    }

    public class Rigidbody: Component {
        public bool isKinematic;
    }

    public class Collider: Component {
    }

    public struct ContactPoint {
    }

    public class Collision {
        public ContactPoint[] contacts = new ContactPoint[0];
        public Vector3 relativeVelocity;
    }

    // Plays nothing: it prints that the sound starts or stops, and it is playing until stopped
    public class AudioSource: Behaviour {
        public bool isPlaying { get; private set; }

        public void Play() {
            isPlaying = true;
            Console.WriteLine(gameObject.name + ": sound plays");
        }

        public void Stop() {
            isPlaying = false;
            Console.WriteLine(gameObject.name + ": sound stops");
        }
    }

    // Animates nothing; only enabled is kept
    public class Animator: Behaviour {
    }

    // Keeps the values in playerprefs.txt in the working folder, one "key=value" a line
    public static class PlayerPrefs {
        const string path = "playerprefs.txt";
        static Dictionary<string, int> values;

        static Dictionary<string, int> Values => values ??= !File.Exists(path) ? new Dictionary<string, int>() :
            File.ReadAllLines(path).Select(line => line.Split('=')).ToDictionary(pair => pair[0], pair => int.Parse(pair[1]));

        public static int GetInt(string key, int defaultValue = 0) {
            return Values.TryGetValue(key, out int value) ? value : defaultValue;
        }

        public static void SetInt(string key, int value) {
            Values[key] = value;
            File.WriteAllLines(path, Values.Select(pair => pair.Key + "=" + pair.Value));
        }

        public static void DeleteAll() {
            Values.Clear();
            File.Delete(path);
        }
    }

    public static class Application {
        // Set by Quit; the host stops then
        public static bool hasQuit;

        public static void OpenURL(string url) {
            Console.WriteLine("open URL " + url);
        }

        public static void Quit() {
            Console.WriteLine("quit");
            hasQuit = true;
        }
    }
}
