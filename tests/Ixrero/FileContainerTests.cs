/*
 * Tests FileContainer, which holds named files opened as streams, with names matched regardless of
 * case and of forward or back slashes. It covers each FileMode, plus copying, moving, deleting and
 * importing from disk. It then saves through the asynchronous job API, both compressed and not,
 * and loads into a fresh container of the same name. It also checks the failures a load reports
 * for a container never saved or one whose header was damaged on disk, and how StorageDeviceHelper
 * reuses devices.
 */
using System.IO;
using Ixrero.IO;
using Microsoft.Xna.Framework.Storage;
using Xunit;

namespace Tests.Ixrero
{
    public class FileContainerTests
    {
        /// <summary>
        /// The writer is flushed but not disposed, because disposing a StreamWriter closes the
        /// stream beneath it.
        /// </summary>
        private static void Write(Stream s, string text)
        {
            var w = new StreamWriter(s);
            w.Write(text);
            w.Flush();
        }

        private static string Read(Stream s)
        {
            // Passes null through, so a failed open shows up as null in the assert instead of an
            // exception here.
            return s == null ? null : new StreamReader(s).ReadToEnd();
        }

        private static IOResult Wait(global::Ixrero.Threading.IAsyncJob<IOResult> job)
        {
            // Gives the job at most ten seconds and fails the test if it has not signalled, then
            // reads its result.
            Assert.True(job.AsyncWaitHandle.WaitOne(10000));
            return job.Result;
        }

        [Fact]
        public void OpenFileFollowsEachFileMode()
        {
            var c = new FileContainer("modes");
            // Opening a missing file with Open or Append returns null instead of throwing.
            Assert.Null(c.OpenFile("a.txt", FileMode.Open));
            Assert.Null(c.OpenFile("a.txt", FileMode.Append));
            Write(c.OpenFile("a.txt", FileMode.CreateNew), "one");
            // Names compare without case, so CreateNew on an existing name returns null.
            Assert.Null(c.OpenFile("A.TXT", FileMode.CreateNew));
            // Creating and writing a file marks the container as needing a save.
            Assert.True(c.IsDirty);

            // Forward slashes, backslashes, doubled backslashes and any case all reach the same
            // entry, and Append adds after the "x".
            Write(c.OpenFile("dir/b.txt", FileMode.OpenOrCreate), "x");
            Write(c.OpenFile("DIR\\B.txt", FileMode.Append), "y");
            Assert.Equal("xy", Read(c.OpenFile("dir\\\\b.txt", FileMode.OpenOrCreate)));
            Assert.Equal("one", Read(c.OpenFile("a.txt", FileMode.Open)));
            // Truncate empties the existing file; Create below then replaces its content.
            Assert.Equal("", Read(c.OpenFile("a.txt", FileMode.Truncate)));
            Write(c.OpenFile("a.txt", FileMode.Create), "two");
            Assert.Equal("two", Read(c.OpenFile("a.txt", FileMode.Open)));
            // A name holding a null character is refused with InvalidDataException, not with null.
            Assert.Throws<InvalidDataException>(() => c.OpenFile("bad\0name", FileMode.Create));
        }

        [Fact]
        public void CopyMoveDeleteAndImport()
        {
            var c = new FileContainer("files");
            string source = Path.Combine(TestEnvironment.NewFolder(), "import.txt");
            File.WriteAllText(source, "imported");

            Assert.True(c.ImportFile(source, "in.txt"));
            // Importing a path that does not exist returns false.
            Assert.False(c.ImportFile(source + ".missing", "none.txt"));
            Assert.True(c.CopyFile("in.txt", "copy.txt"));
            Assert.True(c.MoveFile("in.txt", "moved.txt"));
            Assert.False(c.FileExists("in.txt"));
            // After the move the old name is gone, so copying from it fails.
            Assert.False(c.CopyFile("in.txt", "again.txt"));
            Assert.Equal("imported", Read(c.OpenFile("copy.txt", FileMode.Open)));
            Assert.Equal("imported", Read(c.OpenFile("moved.txt", FileMode.Open)));
            Assert.True(c.DeleteFile("moved.txt"));
            Assert.False(c.DeleteFile("moved.txt"));
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void SavedContainerLoadsAgainAsynchronously(bool compressed)
        {
            Assert.NotNull(TestEnvironment.Game);
            // The flag goes into the name, so the two runs use separate containers, "savedTrue"
            // and "savedFalse".
            string name = "saved" + compressed;
            var c = new FileContainer(name);
            Write(c.OpenFile("scores/one.bin", FileMode.Create), "hello");
            Write(c.OpenFile("two.bin", FileMode.Create), new string('z', 1000));
            // a large entry that compresses poorly is read whole, not only its first block
            var random = new byte[300000];
            // A fixed seed gives the same 300000 bytes on every run.
            new System.Random(7).NextBytes(random);
            c.OpenFile("random.bin", FileMode.Create).Write(random, 0, random.Length);

            Assert.Equal(IOResult.Succeeded, Wait(c.Save(compressed, true, false)));
            // A finished save clears the dirty flag.
            Assert.False(c.IsDirty);

            // A fresh container with the same name holds nothing until Load reads the saved copy
            // back.
            var loaded = new FileContainer(name);
            Assert.Equal(IOResult.Succeeded, Wait(loaded.Load(true, false)));
            // The file was saved as "scores/one.bin" and is read back as "scores\one.bin".
            Assert.Equal("hello", Read(loaded.OpenFile("scores\\one.bin", FileMode.Open)));
            Assert.Equal(new string('z', 1000), Read(loaded.OpenFile("two.bin", FileMode.Open)));
            var back = new MemoryStream();
            // The file is copied out in full, so the byte comparison covers every block.
            loaded.OpenFile("random.bin", FileMode.Open).CopyTo(back);
            Assert.Equal(random, back.ToArray());
            Assert.False(loaded.IsBusy);
        }

        [Fact]
        public void NeverSavedOrDamagedContainersFail()
        {
            Assert.NotNull(TestEnvironment.Game);
            // A name that was never saved loads as Failed_FileNotFound.
            Assert.Equal(IOResult.Failed_FileNotFound, Wait(new FileContainer("never-saved").Load(true, false)));

            var c = new FileContainer("damaged");
            Write(c.OpenFile("f", FileMode.Create), "some data");
            Assert.Equal(IOResult.Succeeded, Wait(c.Save(false, true, false)));

            StorageDevice device;
            StorageDeviceHelper.GetStorageDevice(false, out device);
            string path;
            // Opens the same storage the save wrote to, under the game's title, and finds the
            // saved file in its containers folder.
            using (StorageContainer storage = device.OpenContainer(global::Ixrero.IxreroGame.GameName))
                path = Path.Combine(storage.Path, "containers", "damaged");
            byte[] bytes = File.ReadAllBytes(path);
            // the header's total size no longer covers the file in it
            System.Array.Clear(bytes, 5, 4);
            File.WriteAllBytes(path, bytes);

            // The damaged copy loads as Failed_MemoryCorrupted, not as success and not as a
            // missing file.
            Assert.Equal(IOResult.Failed_MemoryCorrupted, Wait(new FileContainer("damaged").Load(true, false)));
        }

        [Fact]
        public void StorageDeviceHelperKeepsTheDeviceUnlessForced()
        {
            StorageDevice first, again, forced, player;
            Assert.Equal(IOResult.Succeeded, StorageDeviceHelper.GetStorageDevice(false, out first));
            // Without forcing, the second call returns the same device object.
            Assert.Equal(IOResult.Succeeded, StorageDeviceHelper.GetStorageDevice(false, out again));
            Assert.Same(first, again);
            // Forcing gives a new device.
            Assert.Equal(IOResult.Succeeded, StorageDeviceHelper.GetStorageDevice(true, out forced));
            Assert.NotSame(first, forced);

            var handle = StorageDeviceHelper.GetStorageDeviceAsync(Microsoft.Xna.Framework.PlayerIndex.Two, false, "state");
            // The player request is already complete when the call returns, and it hands back the
            // state object it was given.
            Assert.True(handle.IsCompleted);
            Assert.Equal("state", handle.AsyncState);
            StorageDeviceHelper.GetStorageDevice(Microsoft.Xna.Framework.PlayerIndex.Two, false, out player);
            // The device from the async call is the one later returned for player two without
            // forcing, and it differs from the forced device.
            Assert.Same(handle.Result.Device, player);
            Assert.NotSame(forced, player);
        }
    }
}
