// Stand-in of the Unity engine: application paths, the log, PlayerPrefs, JsonUtility, WWW and textures.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;

namespace UnityEngine
{
    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Application
    {
        static string s_PersistentDataPath;

        public static string streamingAssetsPath { get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); } }

        /// <summary>A folder under the user's home; the host may point it elsewhere.</summary>
        public static string persistentDataPath
        {
            get
            {
                string path = s_PersistentDataPath ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".district-game");
                Directory.CreateDirectory(path);
                return path;
            }
            set { s_PersistentDataPath = value; }
        }

        public static event Action<string, string, LogType> logMessageReceived;

        internal static void Log(string message, LogType type)
        {
            // The stack-trace argument is always empty here, where Unity passes the trace text as
            // the second argument.
            if (logMessageReceived != null) logMessageReceived(message, "", type);
            else Console.Error.WriteLine(type + ": " + message);
        }

        public static int loadedLevel { get { return Engine.ActiveSceneIndex; } }

        public static void LoadLevel(int index) { Engine.RequestLoad(index); }

        public static void LoadLevel(string name) { SceneManagement.SceneManager.LoadScene(name); }

        public static void Quit() { Engine.QuitRequested = true; }

        /// <summary>The renderer is not rebuilt: the screenshot is a blank PNG the size of the screen.</summary>
        public static void CaptureScreenshot(string filename)
        {
            var pixels = new byte[Screen.width * Screen.height * 4];
            using (FileStream stream = File.Create(filename))
                new StbImageWriteSharp.ImageWriter().WritePng(pixels, Screen.width, Screen.height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream);
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Application.Log("" + message, LogType.Log); }
        public static void LogWarning(object message) { Application.Log("" + message, LogType.Warning); }
        public static void LogError(object message) { Application.Log("" + message, LogType.Error); }
        public static void LogException(Exception exception) { Application.Log(exception.ToString(), LogType.Exception); }
        /// <summary>
        /// Draws nothing in this stub, where Unity draws the line in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
    }

    /// <summary>Kept in PlayerPrefs.json under the persistent data path.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, JsonElement> s_Values;
        static string s_LoadedFrom;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

        static Dictionary<string, JsonElement> Values
        {
            get
            {
                if (s_Values == null || s_LoadedFrom != FilePath)
                {
                    s_LoadedFrom = FilePath;
                    s_Values = File.Exists(FilePath)
                        ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath))
                        : new Dictionary<string, JsonElement>();
                }
                return s_Values;
            }
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return Values.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.Number ? e.GetInt32() : defaultValue;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return Values.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.String ? e.GetString() : defaultValue;
        }

        public static void SetInt(string key, int value) { Values[key] = JsonSerializer.SerializeToElement(value); }
        public static void SetString(string key, string value) { Values[key] = JsonSerializer.SerializeToElement(value); }
        public static void DeleteKey(string key) { Values.Remove(key); }

        /// <summary>
        /// Only this call writes the file; Application.Quit here does not save it, where Unity also
        /// writes PlayerPrefs when the application quits.
        /// </summary>
        public static void Save()
        {
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
        }
    }

    /// <summary>
    /// Handed on to System.Text.Json, with public fields and no properties, and a null string written
    /// as an empty one, as the engine serializes.
    /// </summary>
    public static class JsonUtility
    {
        class EmptyForNull : JsonConverter<string>
        {
            public override bool HandleNull { get { return true; } }
            public override string Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options) { return reader.GetString() ?? ""; }
            public override void Write(Utf8JsonWriter writer, string value, JsonSerializerOptions options) { writer.WriteStringValue(value ?? ""); }
        }

        static readonly JsonSerializerOptions s_Options = new JsonSerializerOptions
        {
            IncludeFields = true,
            Converters = { new EmptyForNull() },
            TypeInfoResolver = new DefaultJsonTypeInfoResolver
            {
                Modifiers =
                {
                    info =>
                    {
                        for (int i = info.Properties.Count - 1; i >= 0; i--)
                            if (info.Properties[i].AttributeProvider is PropertyInfo) info.Properties.RemoveAt(i);
                    }
                }
            }
        };

        public static string ToJson(object obj) { return JsonSerializer.Serialize(obj, obj.GetType(), s_Options); }

        public static T FromJson<T>(string json) { return JsonSerializer.Deserialize<T>(json, s_Options); }
    }

    /// <summary>Reads file:// URLs and plain paths.</summary>
    public class WWW
    {
        readonly byte[] m_Bytes = new byte[0];

        public WWW(string url)
        {
            // The file is read at once in this constructor, and a failure is logged; Unity's WWW
            // downloads in the background, also over http, and reports failures through its error
            // property.
            string path = url.StartsWith("file://") ? url.Substring("file://".Length) : url;
            try { m_Bytes = File.ReadAllBytes(path); }
            catch (IOException e) { Debug.LogError(e.Message); }
        }

        public string text { get { return Encoding.UTF8.GetString(m_Bytes); } }

        /// <summary>
        /// Decoded by StbImageSharp; rows are turned bottom-up as the engine keeps them. Data that is
        /// not an image gives a blank 8 by 8 placeholder.
        /// </summary>
        public void LoadImageIntoTexture(Texture2D texture)
        {
            StbImageSharp.ImageResult image;
            // On data that is not an image, Unity fills the 8 by 8 texture with a question-mark
            // picture; this stub leaves it blank.
            try { image = StbImageSharp.ImageResult.FromMemory(m_Bytes, StbImageSharp.ColorComponents.RedGreenBlueAlpha); }
            catch (Exception) { texture.Reinitialize(8, 8); return; }
            texture.Reinitialize(image.Width, image.Height);
            for (int y = 0; y < image.Height; y++)
                for (int x = 0; x < image.Width; x++)
                {
                    int i = ((image.Height - 1 - y) * image.Width + x) * 4;
                    byte[] d = image.Data;
                    texture.SetPixel(x, y, new Color(d[i] / 255f, d[i + 1] / 255f, d[i + 2] / 255f, d[i + 3] / 255f));
                }
        }
    }

    public enum TextureWrapMode { Repeat, Clamp }

    public class Texture : Object { }

    public class Texture2D : Texture
    {
        Color[] m_Pixels;

        public Texture2D(int width, int height) { Reinitialize(width, height); }

        public int width { get; private set; }
        public int height { get; private set; }
        /// <summary>
        /// Fixed at Repeat with no setter, where Unity lets scripts set Clamp or other wrap modes.
        /// </summary>
        public TextureWrapMode wrapMode { get; } = TextureWrapMode.Repeat;

        public void Reinitialize(int width, int height)
        {
            this.width = width;
            this.height = height;
            m_Pixels = new Color[width * height];
        }

        int Wrap(int coordinate, int size)
        {
            return wrapMode == TextureWrapMode.Clamp ? Mathf.Clamp(coordinate, 0, size - 1) : ((coordinate % size) + size) % size;
        }

        public Color GetPixel(int x, int y) { return m_Pixels[Wrap(y, height) * width + Wrap(x, width)]; }

        public void SetPixel(int x, int y, Color color) { m_Pixels[Wrap(y, height) * width + Wrap(x, width)] = color; }
    }

    public class Sprite : Object { }
}
