using System;
using System.IO;
using System.Linq;
using snfs_cswrapper;
using Xunit;

namespace BrareMex.Tests.Snfs
{
    /// <summary>CsSnfsClient against the snfs stand-in (stubs/snfs).</summary>
    public class SnfsClientTests : IDisposable
    {
        /// <summary>
        /// Guards the check and set of the process-wide variable, which other test classes also
        /// reach through Exports.
        /// </summary>
        private static readonly object exportsLock = new object();
        private readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "snfs-" + Guid.NewGuid().ToString("N"))).FullName;

        /// <summary>The process-wide SNFS_EXPORTS folder: kept when set, else set once to a temp folder.</summary>
        internal static string Exports()
        {
            lock (exportsLock)
            {
                string exports = Environment.GetEnvironmentVariable("SNFS_EXPORTS");
                // Once set, the variable keeps its value for the process, so all later calls share
                // one folder, and CreateDirectory makes sure that folder exists either way.
                if (string.IsNullOrEmpty(exports))
                {
                    exports = Path.Combine(Path.GetTempPath(), "snfs-exports-" + Guid.NewGuid().ToString("N"));
                    Environment.SetEnvironmentVariable("SNFS_EXPORTS", exports);
                }
                return Directory.CreateDirectory(exports).FullName;
            }
        }

        /// <summary>
        /// An alias of A and 32 hex digits, new for each mount.
        /// </summary>
        private static string NewAlias() => "A" + Guid.NewGuid().ToString("N");

        private CsSnfsClient MountDir()
        {
            var client = new CsSnfsClient(dir, NewAlias());
            // The error text becomes the failure message when the mount did not take.
            Assert.True(client.isData(), client.GetErrorString());
            return client;
        }

        public void Dispose() => Directory.Delete(dir, true);

        [Fact]
        public void MountsLocalAndRemoteUnderAnAlias()
        {
            File.WriteAllText(Path.Combine(dir, "local.txt"), "L");
            string export = "E" + Guid.NewGuid().ToString("N");
            // The export is a new subfolder of the exports folder; it is deleted at the end, since
            // dir does not hold it.
            Directory.CreateDirectory(Path.Combine(Exports(), export));
            File.WriteAllText(Path.Combine(Exports(), export, "remote.txt"), "R");

            using (var local = MountDir())
            using (var remote = new CsSnfsClient("127.0.0.1", "4711", export))
            {
                // Given no alias, the remote mount is named ALIAS_ plus the export name.
                Assert.Equal("ALIAS_" + export, remote.Alias);
                Assert.True(local.ReadTextFile("local.txt", out string l));
                Assert.True(remote.ReadTextFile("remote.txt", out string r));
                Assert.Equal("LR", l + r);
                // a bracketed path reaches the export without the alias
                Assert.True(local.ReadTextFile("[127.0.0.1:4711]/" + export + "/remote.txt", out r));
                Assert.Equal("R", r);
                // A client already mounted refuses a second Mount.
                Assert.False(local.Mount(dir, NewAlias()));

                // After UMount the alias is null, and reads through the client fail.
                Assert.True(local.UMount());
                Assert.Null(local.Alias);
                Assert.False(local.ReadTextFile("local.txt", out l));
            }
            Directory.Delete(Path.Combine(Exports(), export), true);
        }

        [Fact]
        public void MountOfMissingExportFailsWithErrorCodeAndText()
        {
            var client = new CsSnfsClient();
            // A missing export fails the mount and leaves a nonzero error code with text that
            // mentions export.
            Assert.False(client.Mount("127.0.0.1", "4711", "no-such-export-" + Guid.NewGuid().ToString("N"), NewAlias()));
            Assert.False(client.isData());
            Assert.NotEqual(0, client.GetError());
            Assert.Contains("export", client.GetErrorString());

            // A missing local folder fails too, and the error text then contains No such file.
            Assert.False(client.Mount(Path.Combine(dir, "missing"), NewAlias()));
            Assert.Contains("No such file", client.GetErrorString());
        }

        [Fact]
        public void ReadsTextBinaryAndLength()
        {
            // (byte)i wraps every 256, so the 2500 bytes run through 0..255 repeatedly; for
            // example, i = 300 gives 44.
            var data = Enumerable.Range(0, 2500).Select(i => (byte)i).ToArray();
            File.WriteAllBytes(Path.Combine(dir, "b.bin"), data);
            File.WriteAllBytes(Path.Combine(dir, "empty.bin"), new byte[0]);
            // A text file with a 1500-character line, which must be read back whole and unchanged.
            string text = "[a]\nline " + new string('x', 1500) + "\nend\n";
            File.WriteAllText(Path.Combine(dir, "t.ini"), text);

            using (var client = MountDir())
            {
                Assert.True(client.FileLength("b.bin", out long len));
                Assert.Equal(2500, len);
                Assert.True(client.ReadFile("b.bin", out byte[] read));
                Assert.Equal(data, read);
                // An empty file reads as success with an empty array, while a missing one gives
                // false and null.
                Assert.True(client.ReadFile("empty.bin", out read));
                Assert.Empty(read);
                Assert.True(client.ReadTextFile("t.ini", out string s));
                Assert.Equal(text, s);

                Assert.False(client.ReadFile("missing.bin", out read));
                Assert.Null(read);
                Assert.False(client.ReadTextFile("missing.txt", out s));
                Assert.False(client.FileLength("missing.txt", out len));
            }
        }

        [Fact]
        public void WritesCreatesRenamesAndDeletes()
        {
            using (var client = MountDir())
            {
                Assert.True(client.WriteTextFile("t.txt", "hello\n"));
                Assert.Equal("hello\n", File.ReadAllText(Path.Combine(dir, "t.txt")));
                // A leading '/' names the same file as the path without it, inside the mounted
                // folder.
                Assert.True(client.WriteFile("/b.bin", new byte[] { 0, 1, 2 }));
                Assert.Equal(new byte[] { 0, 1, 2 }, File.ReadAllBytes(Path.Combine(dir, "b.bin")));
                // CreateFile on an existing file succeeds and empties it.
                Assert.True(client.CreateFile("b.bin"));
                Assert.Equal(0, new FileInfo(Path.Combine(dir, "b.bin")).Length);

                Assert.True(client.RenameFile("t.txt", "u.txt"));
                Assert.True(File.Exists(Path.Combine(dir, "u.txt")));
                Assert.False(File.Exists(Path.Combine(dir, "t.txt")));
                Assert.True(client.DeleteFile("u.txt"));
                Assert.False(File.Exists(Path.Combine(dir, "u.txt")));

                // Deleting a file already deleted fails, and writing into a missing subfolder
                // fails rather than creating it.
                Assert.False(client.DeleteFile("u.txt"));
                Assert.False(client.WriteTextFile("nodir/x.txt", "x"));
            }
        }

        [Fact]
        public void CopiesBetweenAliasesAndHostPaths()
        {
            string other = Directory.CreateDirectory(Path.Combine(dir, "other")).FullName;
            string host = Directory.CreateDirectory(Path.Combine(dir, "host")).FullName;
            File.WriteAllText(Path.Combine(dir, "a.txt"), "copy");

            using (var a = MountDir())
            using (var b = new CsSnfsClient(other, NewAlias()))
            {
                // The suffix tells source and target, with A for a path under a client's alias and
                // P for a host path; AA takes the target client as an argument.
                Assert.True(a.CopyFileAA("a.txt", b, "aa.txt"));
                Assert.True(a.CopyFileAP("a.txt", Path.Combine(host, "ap.txt")));
                Assert.True(b.CopyFilePA(Path.Combine(host, "ap.txt"), "pa.txt"));
                Assert.True(a.CopyFilePP(Path.Combine(host, "ap.txt"), Path.Combine(host, "pp.txt")));
                foreach (string f in new[] { "other/aa.txt", "host/ap.txt", "other/pa.txt", "host/pp.txt" })
                    Assert.Equal("copy", File.ReadAllText(Path.Combine(dir, f)));

                // A missing source makes the copy return false.
                Assert.False(a.CopyFileAP("missing.txt", Path.Combine(host, "x.txt")));
            }
        }

        [Fact]
        public void ListsFoldersApartFromFiles()
        {
            Directory.CreateDirectory(Path.Combine(dir, "voice", "P1"));
            // A dot-named folder, which the listing still includes.
            Directory.CreateDirectory(Path.Combine(dir, "voice", ".hidden"));
            File.WriteAllText(Path.Combine(dir, "voice", "f.ini"), "");

            using (var client = MountDir())
            {
                Assert.True(client.GetDirectoryContent("voice", out string[] dirs, out string[] files));
                // Ordinal order puts .hidden before P1, whatever order the listing returns.
                Assert.Equal(new[] { ".hidden", "P1" }, dirs.OrderBy(d => d, StringComparer.Ordinal));
                Assert.Equal(new[] { "f.ini" }, files);

                Assert.True(client.GetDirectoryContent("voice/P1", out dirs, out files));
                // An empty folder lists as success with two empty arrays.
                Assert.Empty(dirs);
                Assert.Empty(files);
                // A missing folder fails and leaves dirs null.
                Assert.False(client.GetDirectoryContent("missing", out dirs, out files));
                Assert.Null(dirs);
            }
        }
    }
}
