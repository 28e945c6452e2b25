using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace gem2go.data
{
    /// <summary>The platform's file cache: NativeFile (set by the platform) opens a cached file by name.</summary>
    public static class FileInfo
    {
        /// <summary>The platform knows info, read and write; the other names are the same three modes.</summary>
        public enum StreamMode
        {
            InfoOnly, Read, Write,
            GetOnly = InfoOnly, ReadOnly = Read, Open = Read, Create = Write,
            info = InfoOnly, read = Read, write = Write
        }

        public delegate NativeFileInfo NativeFileDelegate(StreamMode mode, string fileName, int maxAge = int.MinValue);

        public static NativeFileDelegate NativeFile;

        public class NativeFileInfo
        {
            static readonly HttpClient client = new HttpClient();

            public string FileName { get; set; }
            public bool FileExists { get; set; }
            public DateTime LastWriteTime { get; set; }
            public FileStream FileStream { get; set; }
            public int MaxAge { get; set; }

            /// <summary>Downloads rootDomain + relativeUrl into this file's write stream and closes it.</summary>
            public async Task LoadFileAsync(string rootDomain, string fileName, string relativeUrl)
            {
                using (FileStream)
                {
                    try
                    {
                        using (var source = await client.GetStreamAsync(rootDomain + relativeUrl))
                        {
                            FileStream.SetLength(0);
                            await source.CopyToAsync(FileStream);
                        }
                        FileExists = true;
                    }
                    catch (Exception e)
                    {
                        Logger.Log("download " + fileName + ": " + e.Message);
                    }
                }
            }
        }
    }
}
