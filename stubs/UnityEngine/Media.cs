// Stand-in for the Unity engine's assets, rendering, animation and audio components: Unity cannot
// run here, so they keep the state the scripts set and read, and nothing is drawn or heard.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public static class Resources
    {
        // Reads Resources/<path>.* (or Resources/<path>) beside the program.
        public static T Load<T>(string path) where T : Object
        {
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            string folder = Path.GetDirectoryName(file);
            if (typeof(T) != typeof(TextAsset) || !Directory.Exists(folder))
            {
                // Only TextAsset loads here; asking for any other type gives null, while Unity
                // also loads textures, sprites, audio clips and other assets.
                return null;
            }
            string found = File.Exists(file) ? file : Directory.GetFiles(folder, Path.GetFileName(file) + ".*")
                .FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == Path.GetFileName(file));
            return found == null ? null : (T)(Object)new TextAsset(Path.GetFileName(file), File.ReadAllBytes(found));
        }
    }

    public class TextAsset : Object
    {
        private readonly byte[] content;

        internal TextAsset(string name, byte[] content)
        {
            this.name = name;
            this.content = content;
        }

        public byte[] bytes
        {
            get { return content; }
        }

        public string text
        {
            get { return Encoding.UTF8.GetString(content); }
        }
    }

    public enum TextureFormat
    {
        RGB24 = 3
    }

    public class Texture2D : Object
    {
        public Texture2D(int width, int height, TextureFormat format, bool mipChain)
        {
            this.width = width;
            this.height = height;
        }

        public int width { get; private set; }
        public int height { get; private set; }

        // Takes the size from a PNG's IHDR header; no pixels are decoded.
        public bool LoadImage(byte[] data)
        {
            byte[] signature = { 137, 80, 78, 71, 13, 10, 26, 10 };
            if (data == null || data.Length < 24 || !data.Take(8).SequenceEqual(signature) || Encoding.ASCII.GetString(data, 12, 4) != "IHDR")
            {
                // JPEG data and any other format give false here, while Unity's LoadImage also
                // decodes JPEG; a PNG that passes leaves the texture with the new size but no
                // pixels.
                return false;
            }
            width = data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19];
            height = data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23];
            return true;
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return Create(texture, rect, pivot, 100f);
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            // The pivot and pixelsPerUnit arguments are dropped, so the sprite keeps only its
            // texture and rect, while a Unity sprite keeps both.
            var sprite = new Sprite();
            sprite.texture = texture;
            sprite.rect = rect;
            return sprite;
        }
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = new Color(1f, 1f, 1f, 1f);
    }

    public class Canvas : Behaviour
    {
    }

    // An orthographic camera over a 4:3 view, 20.48 x 15.36 world units, centred on the origin.
    public class Camera : Behaviour
    {
        private const float ViewWidth = 20.48f;
        private const float ViewHeight = 15.36f;
        private static readonly Camera mainCamera = new Camera();

        public static Camera main
        {
            get { return mainCamera; }
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            return new Vector3((position.x - 0.5f) * ViewWidth, (position.y - 0.5f) * ViewHeight, position.z);
        }
    }

    // Stands in for the animation clips too: a trigger may carry (seconds, method) events, sent to the
    // scripts of this GameObject when that much scaled time has passed after SetTrigger.
    public class Animator : Behaviour
    {
        private List<Event> events = new List<Event>();

        public static int StringToHash(string name)
        {
            unchecked
            {
                int hash = (int)2166136261;
                foreach (char c in name)
                {
                    hash = (hash ^ c) * 16777619;
                }
                return hash;
            }
        }

        public void AddEvent(string trigger, float seconds, string method)
        {
            events.Add(new Event(StringToHash(trigger), seconds, method));
        }

        public void SetTrigger(string name)
        {
            SetTrigger(StringToHash(name));
        }

        // The trigger's clip starts again: its pending events are replaced.
        public void SetTrigger(int id)
        {
            if (gameObject == null || gameObject.isPrefab)
            {
                return;
            }
            Engine.animationEvents.RemoveAll(e => e.animator == this && e.trigger == id);
            foreach (Event e in events.Where(e => e.trigger == id))
            {
                Engine.animationEvents.Add(new Scheduled(this, id, Time.scaled + (decimal)e.seconds, e.method));
            }
        }

        private sealed class Event
        {
            public readonly int trigger;
            public readonly float seconds;
            public readonly string method;

            public Event(int trigger, float seconds, string method)
            {
                this.trigger = trigger;
                this.seconds = seconds;
                this.method = method;
            }
        }

        internal sealed class Scheduled
        {
            public readonly Animator animator;
            public readonly int trigger;
            public readonly decimal due;
            public readonly string method;

            public Scheduled(Animator animator, int trigger, decimal due, string method)
            {
                this.animator = animator;
                this.trigger = trigger;
                this.due = due;
                this.method = method;
            }
        }
    }

    public class AudioClip : Object
    {
        public AudioClip(string name, float length)
        {
            this.name = name;
            this.length = length;
        }

        public float length { get; private set; }
    }

    // Plays nothing: it is playing for the clip's length of unscaled time after Play.
    public class AudioSource : Behaviour
    {
        private decimal playingUntil = -1;

        public AudioClip clip { get; set; }

        public bool isPlaying
        {
            get { return clip != null && Time.unscaled < playingUntil; }
        }

        public void Play()
        {
            if (clip != null)
            {
                playingUntil = Time.unscaled + (decimal)clip.length;
            }
        }
    }

    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
    }
}
