// Stand-in for the Unity engine: only the members the launcher's scripts call, and a small player loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine.Networking;

namespace UnityEngine
{
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    public class SerializeField : Attribute
    {
    }

    public class GameObject(string name)
    {
        internal static List<Component> scene = new List<Component>();
        List<Component> components = new List<Component>();
        public string name = name;
        public bool activeSelf = true;

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            components.Add(component);
            scene.Add(component);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public void SetActive(bool value)
        {
            if (value != activeSelf)
            {
                Console.WriteLine(name + (value ? " shown" : " hidden"));
            }
            activeSelf = value;
        }
    }

    public class Component
    {
        public GameObject gameObject { get; internal set; }
        /// <summary>
        /// Here a GameObject has no Transform until one is added, so this is null otherwise, unlike
        /// Unity, where every GameObject always has one.
        /// </summary>
        public Transform transform => gameObject.GetComponent<Transform>();
    }

    public class Transform : Component
    {
        public Quaternion rotation;
    }

    public struct Quaternion
    {
        float angle;

        public static Quaternion Euler(float x, float y, float z) => new Quaternion { angle = z };
        public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion { angle = a.angle + b.angle };
    }

    public class MonoBehaviour : Component
    {
        internal static List<IEnumerator> routines = new List<IEnumerator>();

        public void StartCoroutine(IEnumerator routine)
        {
            if (routine.MoveNext())
            {
                routines.Add(routine);
            }
        }
    }

    public class WaitForSeconds(float seconds)
    {
        internal DateTime until = DateTime.Now.AddSeconds(seconds);
    }

    public static class Screen
    {
        /// <summary>
        /// This only prints the size and leaves the screen unchanged, unlike Unity.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen) => Console.WriteLine(width + "x" + height);
    }

    public static class Application
    {
        static bool quitting;

        public static void Quit() => quitting = true;
        public static void OpenURL(string url) => Console.WriteLine("Open " + url);

        public static void Run(Func<bool> frame)
        {
            quitting = false;
            Call("Start");
            while (!quitting && frame())
            {
                Call("Update");
                foreach (IEnumerator routine in MonoBehaviour.routines.ToArray())
                {
                    bool over = routine.Current switch
                    {
                        WaitForSeconds wait => DateTime.Now >= wait.until,
                        UnityWebRequestAsyncOperation operation => operation.isDone,
                        _ => true
                    };
                    if (over && !routine.MoveNext())
                    {
                        MonoBehaviour.routines.Remove(routine);
                    }
                }
                Thread.Sleep(10);
            }
            GameObject.scene.Clear();
            MonoBehaviour.routines.Clear();
        }

        static void Call(string method)
        {
            foreach (Component component in GameObject.scene.ToArray())
            {
                // Only non-public instance methods are found, and inactive objects are not
                // skipped. Unity calls Start and Update whatever their access, and only on active
                // objects.
                component.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic)?.Invoke(component, null);
            }
        }
    }
}

namespace UnityEngine.UI
{
    public class Slider : Component
    {
        public float value;
    }

    public class Text : Component
    {
        string shown;

        public string text
        {
            get => shown;
            set
            {
                if (value != shown)
                {
                    Console.WriteLine(gameObject.name + ": " + value);
                }
                shown = value;
            }
        }
    }
}

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        static HttpClient client = new HttpClient();
        string url;
        long received, length;
        public DownloadHandler downloadHandler = new DownloadHandler();
        public string error;
        public float downloadProgress => length > 0 ? (float)received / length : 0;

        public static UnityWebRequest Get(string uri) => new UnityWebRequest { url = uri };

        public UnityWebRequestAsyncOperation SendWebRequest() => new UnityWebRequestAsyncOperation { task = Task.Run(Receive).ContinueWith(t => error = t.IsCanceled ? "Request timeout" : t.Exception?.Message) };

        async Task Receive()
        {
            using HttpResponseMessage response = await client.GetAsync(url, HttpCompletionOption.ResponseHeadersRead);
            response.EnsureSuccessStatusCode();
            length = response.Content.Headers.ContentLength ?? 0;
            using Stream body = await response.Content.ReadAsStreamAsync();
            using Stream output = downloadHandler.Open();
            byte[] buffer = new byte[65536];
            int count;
            while ((count = await body.ReadAsync(buffer)) > 0)
            {
                await output.WriteAsync(buffer.AsMemory(0, count));
                received += count;
            }
        }

        /// <summary>
        /// This is empty here, unlike Unity, where Dispose releases the request's native resources.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public class UnityWebRequestAsyncOperation
    {
        internal Task task;
        public bool isDone => task.IsCompleted;
    }

    public class DownloadHandler
    {
        MemoryStream data = new MemoryStream();
        public string text => Encoding.UTF8.GetString(data.ToArray());

        internal virtual Stream Open() => data;
    }

    public class DownloadHandlerFile(string path) : DownloadHandler
    {
        internal override Stream Open() => File.Create(path);
    }
}
