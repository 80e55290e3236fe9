// Stand-in for Unity's scene manager (UnityEngine.SceneManagement). It holds the objects of the one
// open scene and, for the host, runs frames: Start, Update, coroutines, then the scene load asked for.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement {

    public static class SceneManager {
        // Every object of the open scene, active or not
        public static readonly List<GameObject> objects = new List<GameObject>();
        // Builds the objects of the scene with the given index; the host sets it
        public static Action<int> builder;
        public static int activeScene { get; private set; } = -1;
        static int toLoad = -1;

        // The scene is replaced at the end of the frame, as in Unity
        public static void LoadScene(int sceneBuildIndex) {
            toLoad = sceneBuildIndex;
        }

        public static void RunFrame(float deltaTime) {
            Time.frameCount++;
            Time.scaledTime += deltaTime * Time.timeScale;
            StartNew();
            foreach (MonoBehaviour behaviour in Behaviours().Where(b => b.enabled && b.gameObject.activeSelf)) {
                behaviour.Call("Update");
            }
            // A coroutine ends with its object
            foreach (Coroutine coroutine in Coroutine.running.ToList()) {
                if (!objects.Contains(coroutine.owner.gameObject)) {
                    Coroutine.running.Remove(coroutine);
                } else if (coroutine.ready) {
                    coroutine.Step();
                }
            }
            if (toLoad >= 0) {
                objects.Clear();
                activeScene = toLoad;
                toLoad = -1;
                Console.WriteLine("scene " + activeScene + " loaded");
                builder(activeScene);
                StartNew();
            }
        }

        static List<MonoBehaviour> Behaviours() {
            return objects.ToList().SelectMany(o => o.GetComponents<MonoBehaviour>()).ToList();
        }

        // Start runs once, before the behaviour's first frame
        static void StartNew() {
            foreach (MonoBehaviour behaviour in Behaviours().Where(b => !b.started && b.gameObject.activeSelf)) {
                behaviour.started = true;
                behaviour.Call("Start");
            }
        }
    }
}
