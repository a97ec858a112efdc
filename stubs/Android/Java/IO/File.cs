// Stand-in for java.io.File, OutputStream and FileOutputStream: a file of the phone (under the
// app's data folder on the stand-in phone), written through System.IO.
using System.IO;

namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        public File(string pathname)
        {
            Path = pathname;
        }

        internal string Path { get; }

        internal string AbsolutePath
        {
            get { return System.IO.Path.GetFullPath(Path); }
        }

        public override string ToString()
        {
            return Path;
        }
    }

    public abstract class OutputStream : Java.Lang.Object
    {
        public abstract void Write(byte[] buffer);

        public abstract void Flush();

        public abstract void Close();
    }

    public class FileOutputStream : OutputStream
    {
        readonly FileStream stream;

        public FileOutputStream(File file, bool append)
        {
            // Missing parent folders are made here; java.io.FileOutputStream does not make them
            // and throws FileNotFoundException.
            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(file.AbsolutePath));
            stream = new FileStream(file.AbsolutePath, append ? FileMode.Append : FileMode.Create, FileAccess.Write);
        }

        public override void Write(byte[] buffer)
        {
            stream.Write(buffer, 0, buffer.Length);
        }

        public override void Flush()
        {
            stream.Flush();
        }

        public override void Close()
        {
            stream.Dispose();
        }
    }
}
