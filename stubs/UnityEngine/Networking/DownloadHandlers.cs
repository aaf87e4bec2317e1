// Stand-in for the Unity engine: the download and upload handlers of UnityWebRequest (buffer,
// file, texture; raw upload) and UnityWebRequestTexture. Textures are blank placeholders of the
// image's size (the stand-in decodes no pixels), 2x2 when the bytes are no image.
using System;
using System.IO;
using System.Text;

namespace UnityEngine.Networking
{
    public abstract class DownloadHandler : IDisposable
    {
        // The request's worker calls these: Begin when the body starts, Write per chunk, End once.
        internal virtual void Begin() { }
        internal abstract void Write(byte[] buffer, int count);
        internal virtual void End(bool complete) { }

        public virtual byte[] data => null;
        public virtual string text { get { byte[] d = data; return d == null ? null : Encoding.UTF8.GetString(d); } }
        public virtual void Dispose() { }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler
    {
        readonly MemoryStream buffer = new MemoryStream();
        internal override void Write(byte[] chunk, int count) => buffer.Write(chunk, 0, count);
        public override byte[] data => buffer.ToArray();
    }

    // Writes the body to a file; removeFileOnAbort deletes it when the transfer breaks off.
    public sealed class DownloadHandlerFile : DownloadHandler
    {
        readonly string path;
        FileStream file;
        public DownloadHandlerFile(string path) { this.path = path ?? throw new ArgumentNullException(nameof(path)); }
        public bool removeFileOnAbort { get; set; }

        internal override void Begin()
        {
            string dir = Path.GetDirectoryName(Path.GetFullPath(path));
            if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
            file = new FileStream(path, FileMode.Create, FileAccess.Write);
        }
        internal override void Write(byte[] chunk, int count) => file.Write(chunk, 0, count);
        internal override void End(bool complete)
        {
            file?.Dispose();
            bool opened = file != null;
            file = null;
            if (!complete && opened && removeFileOnAbort) try { File.Delete(path); } catch (IOException) { }
        }
        public override byte[] data => throw new NotSupportedException("Raw data access is not supported");
        public override string text => throw new NotSupportedException("String access is not supported");
    }

    public sealed class DownloadHandlerTexture : DownloadHandler
    {
        readonly MemoryStream buffer = new MemoryStream();
        Texture2D made;
        internal override void Write(byte[] chunk, int count) => buffer.Write(chunk, 0, count);
        public override byte[] data => buffer.ToArray();
        // Made on first use, on the engine's thread.
        public Texture2D texture
        {
            get
            {
                if (made != null) return made;
                byte[] bytes = buffer.ToArray();
                made = new Texture2D(2, 2);
                if (bytes.Length > 0 && ImageFiles.Size(bytes, out _, out _)) made.LoadImage(bytes);
                return made;
            }
        }
    }

    public abstract class UploadHandler : IDisposable
    {
        internal byte[] data;
        internal string contentType;
        public virtual void Dispose() { }
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { this.data = data; }
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri) => new UnityWebRequest(uri) { downloadHandler = new DownloadHandlerTexture() };
    }
}
