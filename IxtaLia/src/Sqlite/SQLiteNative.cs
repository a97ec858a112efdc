/*
 * Returns the path of the app's SQLite file in the personal documents folder. The first time no
 * file exists there, it copies the database bundled as a raw resource. Every call to
 * GetDatabasePath, including calls through GetDatabaseCopyPath, also adds one to the stored
 * appStartUpCount preference. CopyDatabase streams the resource into the new file with
 * ReadWriteStream. On failure it deletes the partial file and rethrows, so a later call starts the
 * copy again.
 */
using System;
using System.IO;

using Xamarin.Forms;
using IxtaLia.Sqlite;
using IxtaLia.Helpers;
using GarvaNo;

namespace IxtaLia.Sqlite
{
    class SQLiteNative : ISQLite
    {
        public SQLiteNative()
        {

        }

        public string GetDatabasePath()
        {
            var sqliteFilename = "JaltenorEcomAppDb.sqlite";
            string path = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments), sqliteFilename);
            CopyDatabase(path);
            AppStartUpCount();
            return path;
        }

        /// <summary>
        /// Returns the same path as GetDatabasePath and, like it, increments the startup counter.
        /// </summary>
        public string GetDatabaseCopyPath()
        {
            return GetDatabasePath();
        }

        public void CopyDatabase(string path)
        {
            // An existing file is never overwritten, so a changed bundled database does not
            // replace a copy already on the device.
            if (!File.Exists(path))
            {
                Stream readStream = Forms.Context.Resources.OpenRawResource(Resource.Raw.JaltenorEcomAppDb);
                FileStream writeStream = new FileStream(path, FileMode.OpenOrCreate, FileAccess.Write);
                try
                {
                    ReadWriteStream(readStream, writeStream);
                }
                catch (Exception)
                {
                    // Removing the half-written file stops the next File.Exists check from taking
                    // it for a complete database.
                    File.Delete(path);
                    throw;
                }

            }
        }

        public void AppStartUpCount()
        {
            // Reads and then writes the value; with nothing stored yet, the first call stores 1.
            var count = PreferenceHelper.With(IxtaLialication.Current.CurrentContext).GetInt("appStartUpCount", 0);
            PreferenceHelper.With(IxtaLialication.Current.CurrentContext).PutInt("appStartUpCount", count + 1);
        }

        /// <summary>
        /// Copies in 256-byte chunks until Read returns 0. Both streams are closed even on error,
        /// and an error is passed on to the caller.
        /// </summary>
        private void ReadWriteStream(Stream readStream, Stream writeStream)
        {
            try
            {
                int Length = 256;
                Byte[] buffer = new Byte[Length];
                int bytesRead = readStream.Read(buffer, 0, Length);
                // Read may return fewer than 256 bytes, so only bytesRead bytes are written on
                // each pass.
                while (bytesRead > 0)
                {
                    writeStream.Write(buffer, 0, bytesRead);
                    bytesRead = readStream.Read(buffer, 0, Length);
                }
                readStream.Flush();
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                readStream.Close();
                writeStream.Close();
            }
        }
    }
}
