/*
 * Keeps a set of named files in memory and saves or loads the whole set as one file,
 * containers/Name, inside the game's storage container. Callers open, copy, move, delete or import
 * entries by name. Names are lowercased and use backslashes. Writing through a returned stream, or
 * creating, copying, moving, deleting or importing an entry, sets IsDirty until the next
 * successful Load or Save. Load and Save get a StorageDevice, either directly or through an
 * asynchronous handle, and queue a job on a shared static worker thread; IsBusy stays set from the
 * job's construction until its work ends. In the synchronous case the job constructor blocks the
 * calling thread, pumping gamer services, so the returned job is already complete. On disk there
 * is a boolean compression flag, then, gzipped or not, the file count, the total byte count, and
 * each file's name, length and bytes.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.IO;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Storage;
using System.IO.Compression;
using Microsoft.Xna.Framework;
using Ixrero.Threading;

namespace Ixrero.IO
{
    public class FileContainer
    {
        /// <summary>
        /// File name under the containers folder that Load and Save read and write.
        /// </summary>
        public string Name { get; private set; }
        /// <summary>
        /// Set by any change to the in-memory files; cleared only by a successful Load or Save.
        /// </summary>
        public bool IsDirty { get; private set; }
        /// <summary>
        /// True from the moment a Load or Save job is constructed until its work ends, whatever the
        /// outcome.
        /// </summary>
        public bool IsBusy { get; private set; }

        /// <summary>
        /// Keys are names already passed through CleanFilename. Load replaces this whole dictionary
        /// with a newly read one.
        /// </summary>
        private Dictionary<string, MyStream> m_files = new Dictionary<string, MyStream>();


        public FileContainer( string ContainerName )
        {
            Name = ContainerName;
            IsBusy = false;
            IsDirty = false;
        }

        internal void SetDirty()
        {
            IsDirty = true;
        }

        /// <summary>
        /// With Asynchronous set, both the device request and the read finish later on the worker
        /// thread. Otherwise the device is chosen now and the job constructor blocks until loading
        /// ends. A failed device request yields a dummy job that only carries the failure result.
        /// </summary>
        public Threading.IAsyncJob<IOResult> Load( bool Asynchronous, bool ForceDeviceSelect )
        {
            if( Asynchronous )
            {
                return new AsyncLoadJob( StorageDeviceHelper.GetStorageDeviceAsync( ForceDeviceSelect, null ), this, null );
            }
            else
            {
                StorageDevice d;
                IOResult r = StorageDeviceHelper.GetStorageDevice( ForceDeviceSelect, out d );
                if( r == IOResult.Succeeded )
                {
                    return new AsyncLoadJob( d, this, null );
                }
                else
                {
                    return new DummyAsyncJob<IOResult>( r, true, true, null );
                }
            }
        }

        /// <summary>
        /// Behaves like the overload above but requests the storage device for the given player.
        /// </summary>
        public Threading.IAsyncJob<IOResult> Load( PlayerIndex player, bool Asynchronous, bool ForceDeviceSelect )
        {
            if( Asynchronous )
            {
                return new AsyncLoadJob( StorageDeviceHelper.GetStorageDeviceAsync( player, ForceDeviceSelect, null ), this, null );
            }
            else
            {
                StorageDevice d;
                IOResult r = StorageDeviceHelper.GetStorageDevice( player, ForceDeviceSelect, out d );
                if( r == IOResult.Succeeded )
                {
                    return new AsyncLoadJob( d, this, null );
                }
                else
                {
                    return new DummyAsyncJob<IOResult>( r, true, true, null );
                }
            }
        }

        /// <summary>
        /// Compressed chooses gzip for everything after the flag byte; device handling and blocking
        /// match Load.
        /// </summary>
        public Threading.IAsyncJob<IOResult> Save( bool Compressed, bool Asynchronous, bool ForceDeviceSelect )
        {
            if( Asynchronous )
            {
                return new AsyncSaveJob( StorageDeviceHelper.GetStorageDeviceAsync( ForceDeviceSelect, null ), this, Compressed, null );
            }
            else
            {
                StorageDevice d;
                IOResult r = StorageDeviceHelper.GetStorageDevice( ForceDeviceSelect, out d );
                if( r == IOResult.Succeeded )
                {
                    return new AsyncSaveJob( d, this, Compressed, null );
                }
                else
                {
                    return new DummyAsyncJob<IOResult>( r, true, true, null );
                }
            }
        }

        public Threading.IAsyncJob<IOResult> Save( PlayerIndex player, bool Compressed, bool Asynchronous, bool ForceDeviceSelect )
        {
            if( Asynchronous )
            {
                return new AsyncSaveJob( StorageDeviceHelper.GetStorageDeviceAsync( player, ForceDeviceSelect, null ), this, Compressed, null );
            }
            else
            {
                StorageDevice d;
                IOResult r = StorageDeviceHelper.GetStorageDevice( player, ForceDeviceSelect, out d );
                if( r == IOResult.Succeeded )
                {
                    return new AsyncSaveJob( d, this, Compressed, null );
                }
                else
                {
                    return new DummyAsyncJob<IOResult>( r, true, true, null );
                }
            }
        }

        #region Work-Thread Stuff
        /// <summary>
        /// Shared by every container, so loads and saves of all containers are queued on this one
        /// WorkerThread instance.
        /// </summary>
        private static Threading.WorkerThread WorkThread = new Threading.WorkerThread( 1 );
        /// <summary>
        /// Reads the container file on the worker thread and swaps in the files it holds; the
        /// IOResult tells how the read ended.
        /// </summary>
        private class AsyncLoadJob : Threading.AsyncJob<IOResult>
        {
            private Threading.IAsyncResult<StorageDeviceHelper.AsyncResult> m_getDeviceHandle;
            private StorageDevice m_device;
            private FileContainer m_container;


            /// <summary>
            /// IsBusy is set before the job is queued, so the worker cannot clear it before it has
            /// been set. SyncJobUpdate returns only after the work has signalled the wait handle.
            /// </summary>
            public AsyncLoadJob( StorageDevice device, FileContainer container, object asyncState ) : base( asyncState )
            {
                m_device = device;
                m_container = container;
                m_container.IsBusy = true;

                // since the device is already known, this task is completed synchronously
                CompletedSynchronously = true;

                WorkThread.AddJob( this );

                // keeping the thread blocked untill this task is done..
                SyncJobUpdate( AsyncWaitHandle );
            }

            /// <summary>
            /// Used while the device is still being chosen. The worker waits for the device handle
            /// itself, so this constructor returns at once.
            /// </summary>
            public AsyncLoadJob( Threading.IAsyncResult<StorageDeviceHelper.AsyncResult> AsyncGetStorageDeviceHandle, FileContainer container, object asyncState )
                : base( asyncState )
            {
                m_getDeviceHandle = AsyncGetStorageDeviceHandle;
                m_container = container;
                m_container.IsBusy = true;

                WorkThread.AddJob( this );

                // since this is not run by the main thread, we don't have a problem
                // with not blocking the main thread here..
            }


            /// <summary>
            /// Builds storage.Path\containers\Name; the save job builds the same path, so both work
            /// on one file.
            /// </summary>
            private string GetFullContainerPath( StorageContainer storage )
            {
                return Path.Combine( storage.Path, Path.Combine( "containers", m_container.Name ) );
            }
            
            /// <summary>
            /// Reads the count and the total size, then each name, length and bytes, checking each
            /// length against what is left of the total. A negative length or one past the
            /// remainder throws EndOfStreamException, which the caller reports as
            /// Failed_MemoryCorrupted. With a total of 10 and lengths 4 and 6, the remainder goes
            /// 10, 6, 0 and the read passes; any leftover other than zero also counts as corrupt.
            /// </summary>
            private void ReadFiles( Stream readStream )
            {
                var file = new BinaryReader( readStream );

                byte[] data = null;

                int filecount = file.ReadInt32();
                int remaining = file.ReadInt32();

                var temp = new Dictionary<string, MyStream>( filecount );
                for( int i = 0; i < filecount; i++ )
                {
                    // read all meta data, continue reading a new file afterwards
                    string filename = file.ReadString();
                    int length = file.ReadInt32();
                    if( remaining >= length && length >= 0 )
                    {
                        remaining -= length;
                    }
                    else
                    {
                        throw new EndOfStreamException();
                    }

                    // The read buffer is reused and only grown. This works because each MyStream
                    // copies the bytes out of it when constructed.
                    if( data == null || data.Length < length )
                    {
                        data = new byte[length];
                    }

                    file.BaseStream.ReadExactly( data, 0, length );
                    // A repeated name makes Add throw ArgumentException, which DoWorkAndReturn
                    // does not map and rethrows while the device is still connected.
                    temp.Add( filename, new MyStream( new MemoryStream( data, 0, length, false ), m_container ) );
                }

                // The loaded set replaces the old one only after every entry is read, so a failure
                // inside the loop leaves the previous files in place. The leftover check below
                // runs after the swap.
                m_container.m_files = temp;

                if( remaining != 0 )
                {
                    throw new EndOfStreamException();
                }

                file.Close();
            }


            protected override IOResult DoWorkAndReturn()
            {
                try
                {
                    if( m_getDeviceHandle != null )
                    {
                        // wait for the storage device being received
                        m_getDeviceHandle.AsyncWaitHandle.WaitOne();
                        
                        // check if we got access to the file system
                        if( m_getDeviceHandle.Result.Device != null )
                        {
                            // use the resulting storage device
                            m_device = m_getDeviceHandle.Result.Device;
                        }
                        else
                        {
                            // end this file job and return the fail status
                            return m_getDeviceHandle.Result.Result;
                        }
                    }

                    using( StorageContainer storage = m_device.OpenContainer( IxreroGame.GameName ) )
                    {
                        string fullname = GetFullContainerPath( storage );
                        using( Stream stream = File.Open( fullname, FileMode.Open, FileAccess.Read ) )
                        {
                            BinaryReader file = new BinaryReader( stream );
                            // The flag is read from the raw stream before any decompression,
                            // matching the save side, which writes it uncompressed.
                            bool compressed = file.ReadBoolean();
                            if( compressed )
                            {
                                using( Stream dcStream = new GZipStream( stream, CompressionMode.Decompress, false ) )
                                {
                                    ReadFiles( dcStream );
                                }
                            }
                            else
                            {
                                ReadFiles( stream );
                            }
                        }
                    }

                    // Copying entries into MyStream goes through its Write override and marks the
                    // container dirty. The flag is therefore cleared here, after reading, so it
                    // describes the freshly loaded state.
                    m_container.IsDirty = false;
                    return IOResult.Succeeded;
                }
                catch( Exception e )
                {
                    // Device loss is checked first and wins over the exception type.
                    // File-not-found, truncated data and sign-in errors become results; anything
                    // else is rethrown.
                    if( !m_device.IsConnected )
                    {
                        return IOResult.Failed_StorageDeviceLost;
                    }
                    else if( e is FileNotFoundException || e is DirectoryNotFoundException )
                    {
                        return IOResult.Failed_FileNotFound;
                    }
                    else if( e is EndOfStreamException )
                    {
                        return IOResult.Failed_MemoryCorrupted;
                    }
                    else if( e is GamerPrivilegeException )
                    {
                        return IOResult.Failed_NotSignedIn;
                    }
                    else
                    {
                        throw e;
                    }
                }
                finally
                {
                    // Runs on every exit, including the early return after a failed device
                    // request.
                    m_container.IsBusy = false;
                }
            }
        }

        /// <summary>
        /// Writes the in-memory files to the container file on the worker thread, replacing what
        /// was there.
        /// </summary>
        private sealed class AsyncSaveJob : Threading.AsyncJob<IOResult>
        {
            private Threading.IAsyncResult<StorageDeviceHelper.AsyncResult> m_getDeviceHandle;
            private StorageDevice m_device;
            private FileContainer m_container;
            private bool m_compress;

            /// <summary>
            /// Like the load job's constructor: IsBusy is set before queuing, and the constructor
            /// blocks until the save has finished.
            /// </summary>
            public AsyncSaveJob( StorageDevice device, FileContainer container, bool compress, object asyncState )
                : base( asyncState )
            {
                m_device = device;
                m_container = container;
                m_compress = compress;
                m_container.IsBusy = true;

                // since the device is already known, this job can be
                // performed completely synchron
                CompletedSynchronously = true;
                
                WorkThread.AddJob( this );

                // keeping the thread blocked untill this task is done..
                SyncJobUpdate( AsyncWaitHandle );
            }

            public AsyncSaveJob( Threading.IAsyncResult<StorageDeviceHelper.AsyncResult> GetDeviceHandle, FileContainer container, bool compress, object asyncState )
                : base( asyncState )
            {
                m_getDeviceHandle = GetDeviceHandle;
                m_container = container;
                m_compress = compress;
                m_container.IsBusy = true;

                // we do need to perform the job asynchronously,
                // since the device hasn't been received yet
                
                WorkThread.AddJob( this );
            }


            private string GetFullContainerPath( StorageContainer storage )
            {
                return Path.Combine( storage.Path, Path.Combine( "containers", m_container.Name ) );
            }

            /// <summary>
            /// Writes the layout ReadFiles expects: the count, the total of all lengths, then for
            /// each entry the length-prefixed name from BinaryWriter, the length, and the whole
            /// buffer. WriteTo copies every byte regardless of the stream's Position, which matches
            /// the length written before it.
            /// </summary>
            private void WriteFiles( Stream outStream )
            {
                var file = new BinaryWriter( outStream );
                file.Write( m_container.m_files.Count );

                int remaining = 0;
                foreach( var r in m_container.m_files )
                {
                    remaining += (int)r.Value.Length;
                }
                file.Write( remaining ); // total size of all files

                foreach( var r in m_container.m_files )
                {
                    file.Write( r.Key );
                    file.Write( (int)r.Value.Length );
                    r.Value.WriteTo( file.BaseStream );
                }

                // Closing the writer also closes outStream; in the gzip case this completes the
                // compressed data before the file stream is disposed.
                file.Flush();
                file.Close();
            }

            protected override IOResult DoWorkAndReturn()
            {
                try
                {
                    if( m_getDeviceHandle != null )
                    {
                        // wait for the storage device being received
                        m_getDeviceHandle.AsyncWaitHandle.WaitOne();

                        // check if we got access to the file system
                        if( m_getDeviceHandle.Result.Device != null )
                        {
                            // use the resulting storage device
                            m_device = m_getDeviceHandle.Result.Device;
                        }
                        else
                        {
                            // end this file job and return the fail status
                            return m_getDeviceHandle.Result.Result;
                        }
                    }
                    
                    using( StorageContainer storage = m_device.OpenContainer( IxreroGame.GameName ) )
                    {
                        string fullname = GetFullContainerPath( storage );
                        var file = new FileInfo( fullname );

                        // The containers folder may not exist on the first save, so it is created
                        // here; FileMode.Create then replaces any earlier file.
                        if( !file.Directory.Exists )
                        {
                            file.Directory.Create();
                        }

                        using( Stream stream = File.Open( fullname, FileMode.Create, FileAccess.Write ) )
                        {
                            new BinaryWriter( stream ).Write( m_compress );

                            if( m_compress )
                            {
                                using( Stream cStream = new GZipStream( stream, CompressionMode.Compress, false ) )
                                {
                                    WriteFiles( cStream );
                                }
                            }
                            else
                            {
                                WriteFiles( stream );
                            }
                        }
                    }

                    m_container.IsDirty = false;
                    return IOResult.Succeeded;
                }
                catch( Exception e )
                {
                    // Unlike loading, every other failure becomes Failed_UnkownError instead of
                    // being rethrown.
                    if( !m_device.IsConnected )
                    {
                        return IOResult.Failed_StorageDeviceLost;
                    }
                    else if( e is GamerPrivilegeException )
                    {
                        return IOResult.Failed_NotSignedIn;
                    }
                    else
                    {
                        return IOResult.Failed_UnkownError;
                    }
                }
                finally
                {
                    m_container.IsBusy = false;
                }
            }
        }
        #endregion

        // main thread is blocked.. we have to update the handle ourself..
        private static void SyncJobUpdate( WaitHandle AsyncWaitHandle )
        {
            int remaining = 0;
            bool guideShown = false;
            // Polls the handle every 15 ms. Between polls the gamer services are updated, since
            // the normal game loop is not running while this thread waits.
            while( !AsyncWaitHandle.WaitOne( 15, false ) )
            {
                // well, this is a time-critical loop up here
                IxreroGame.Instance.GamerServices.Update( new GameTime() );

                // Once the Guide has been seen, the flag stays set. From then on the screen is
                // cleared to black and presented on every poll, even after the Guide closes.
                guideShown |= Guide.IsVisible;

                if( guideShown )
                {
                    // when the loading is taking to long and the guide is shown..
                    // clear the screen if the Game is not active.. this prevents the
                    // Splash-Screen keeping active forever, and prevents blackouts..
                    // and this is a look to make it look better.. clear the Backbuffer..
                    IxreroGame.Instance.GraphicsDevice.Clear( Microsoft.Xna.Framework.Graphics.Color.Black );
                    IxreroGame.Instance.GraphicsDevice.Present();
                }

                remaining++;
            }
        }

        #region File Stream emulation
        /// <summary>
        /// Characters that Path reports as invalid in paths; OpenFile rejects any name containing
        /// one of them before cleaning it.
        /// </summary>
        private static char[] invalidChars = Path.GetInvalidPathChars();
        /// <summary>
        /// A memory stream that marks its container dirty on writes and ignores Close and Dispose.
        /// Callers can wrap a returned stream in using without losing the data it keeps for later
        /// opens and Save.
        /// </summary>
        private class MyStream : MemoryStream
        {
            public delegate void DataWrittenHandler( MyStream sender );
            public event DataWrittenHandler OnWrite;

            private readonly FileContainer toDirty;

            public MyStream( FileContainer toDirty )
            {
                this.toDirty = toDirty;
            }

            /// <summary>
            /// Copies the clone's entire contents through WriteTo, which calls the Write override
            /// and so marks the container dirty. The clone's Position is ignored, and the new
            /// stream's position ends at its end.
            /// </summary>
            public MyStream( MemoryStream clone, FileContainer toDirty ) : base( (int)clone.Length )
            {
                this.toDirty = toDirty;
                clone.WriteTo( this );
            }

            /// <summary>
            /// Reads Length bytes from the clone's current position and writes them through the
            /// override, which again marks the container dirty.
            /// </summary>
            public MyStream( Stream clone, FileContainer toDirty ) : base( (int)clone.Length )
            {
                this.toDirty = toDirty;
                var bytes = new byte[clone.Length];
                clone.Read( bytes, 0, bytes.Length );
                Write( bytes, 0, bytes.Length );
            }

            public override void Write( byte[] buffer, int offset, int count )
            {
                if( toDirty != null )
                {
                    toDirty.SetDirty();
                }

                base.Write( buffer, offset, count );
            }

            public override void WriteByte( byte value )
            {
                if( toDirty != null )
                {
                    toDirty.SetDirty();
                }
                
                base.WriteByte( value );
            }

            public override void Close()
            {
                // does nothing
            }

            protected override void Dispose( bool disposing )
            {
                // does nothing
            }
        }

        /// <summary>
        /// Makes lookups ignore case and slash direction: it lowercases, turns '/' into '\', then
        /// shrinks runs of four, three and two backslashes to one. "Save//Slot1.DAT" becomes
        /// "save\slot1.dat".
        /// </summary>
        private static string CleanFilename( string filename )
        {
            return filename.ToLower().Replace( '/', '\\' ).Replace( "\\\\\\\\", "\\" ).Replace( "\\\\\\", "\\" ).Replace( "\\\\", "\\" );
        }

        /// <summary>
        /// Returns the container's own stream for the name, not a copy, so every caller that opens
        /// it shares one buffer and one position. When the mode does not fit whether the file
        /// exists, the result is null rather than an exception.
        /// </summary>
        public Stream OpenFile( string filename, FileMode mode )
        {
            if( filename.IndexOfAny( invalidChars ) >= 0 )
            {
                throw new InvalidDataException( "The path \"" + filename + "\" contains invalid characters!" );
            }
            else
            {
                filename = CleanFilename( filename );

                MyStream fileStream;
                if( !m_files.TryGetValue( filename, out fileStream ) )
                {
                    fileStream = null;
                }

                switch( mode )
                {
                    // Truncate, Create and OpenOrCreate also end up here. The result is null only
                    // when the name already exists.
                    case FileMode.CreateNew:
                        if( fileStream == null )
                        {
                            m_files[filename] = fileStream = new MyStream( this );
                            SetDirty();
                            return fileStream;
                        }
                        else
                        {
                            return null;
                        }
                    // Open rewinds to the start but keeps the length, so writing less than before
                    // leaves the old tail in place.
                    case FileMode.Open:
                        if( fileStream != null )
                        {
                            fileStream.Seek( 0, SeekOrigin.Begin );
                            return fileStream;
                        }
                        else
                        {
                            return null;
                        }
                    // Dropping the found stream makes CreateNew replace the entry with an empty
                    // one. A missing file is therefore created here too, not rejected.
                    case FileMode.Truncate:
                        fileStream = null;
                        goto case FileMode.CreateNew;
                    // Positions at the end of the existing data; a missing file gives null.
                    case FileMode.Append:
                        if( fileStream != null )
                        {
                            fileStream.Seek( 0, SeekOrigin.End );
                            return fileStream;
                        }
                        else
                        {
                            return null;
                        }
                    // Create always ends with a fresh, empty stream, whether or not the name
                    // existed.
                    case FileMode.Create:
                        if( fileStream == null )
                        {
                            goto case FileMode.CreateNew;
                        }
                        else
                        {
                            goto case FileMode.Truncate;
                        }
                    // An existing file is opened and rewound, while a missing one is created
                    // empty.
                    case FileMode.OpenOrCreate:
                        if( fileStream == null )
                        {
                            goto case FileMode.CreateNew;
                        }
                        else
                        {
                            goto case FileMode.Open;
                        }
                    default:
                        throw new InvalidOperationException( "Unknown 'mode' while opening file!" );
                }
            }
        }

        public bool FileExists( string filename )
        {
            return m_files.ContainsKey( CleanFilename( filename ) );
        }

        /// <summary>
        /// The copy is an independent stream holding the source's bytes, and any existing dest is
        /// replaced. The copy constructor's writes set IsDirty, so no explicit SetDirty call is
        /// needed.
        /// </summary>
        public bool CopyFile( string source, string dest )
        {
            source = CleanFilename( source );
            dest = CleanFilename( dest );

            if( FileExists( source ) )
            {
                m_files[dest] = new MyStream( m_files[source], this );
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// The same stream object is filed under the new key, so streams already handed out for the
        /// source keep working on the moved file. Any existing dest is replaced.
        /// </summary>
        public bool MoveFile( string source, string dest )
        {
            source = CleanFilename( source );
            dest = CleanFilename( dest );

            if( FileExists( source ) )
            {
                m_files[dest] = m_files[source];
                m_files.Remove( source );
                SetDirty();
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Streams already returned for this name stay usable, but their writes no longer reach the
        /// container's files.
        /// </summary>
        public bool DeleteFile( string filename )
        {
            filename = CleanFilename( filename );

            if( FileExists( filename ) )
            {
                m_files.Remove( filename );
                SetDirty();
                return true;
            }
            else
            {
                return false;
            }
        }

        public bool ImportFolder( string sourceFolder, string destRelPath, bool recursive )
        {
            // if the source Folder is only a relative path entry, we set the Content folder path before..
            if( !Path.IsPathRooted( sourceFolder ) )
            {
                sourceFolder = Path.Combine( IxreroGame.Instance.Content.RootDirectory, sourceFolder );
            }

            // The resolved path is wrapped in a DirectoryInfo so the overload below can walk it.
            return ImportFolder( new DirectoryInfo( sourceFolder ), destRelPath, recursive );
        }

        /// <summary>
        /// Imports every file and, with recursive set, every subfolder under destRelPath joined
        /// with its name. One failure does not stop the rest but makes the result false, and a
        /// missing folder returns false.
        /// </summary>
        public bool ImportFolder( DirectoryInfo folder, string destRelPath, bool recursive )
        {
            if( folder.Exists )
            {
                bool imported = true;
                foreach( var entry in folder.GetFiles() )
                {
                    imported &= ImportFile( entry.FullName, Path.Combine( destRelPath, entry.Name ) );
                }

                if( recursive )
                {
                    foreach( var entry in folder.GetDirectories() )
                    {
                        imported &= ImportFolder( entry, Path.Combine( destRelPath, entry.Name ), true );
                    }
                }

                return imported;
            }
            else
            {
                return false;
            }
        }

        public bool ImportFile( string sourceFileName, string destFileName )
        {
            // if the source Folder is only a relative path entry, we set the Content folder path before..
            if( !Path.IsPathRooted( sourceFileName ) )
            {
                sourceFileName = Path.Combine( IxreroGame.Instance.Content.RootDirectory, sourceFileName );
            }

            try
            {
                // Any exception while opening or copying, such as a missing file, yields false
                // instead of propagating.
                using( var fileStream = File.Open( sourceFileName, FileMode.Open, FileAccess.Read ) )
                {
                    ImportFile( fileStream, destFileName );
                    return true;
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Replaces any entry under the cleaned name with a copy of the stream's data, read from
        /// its current position. Unlike OpenFile, this overload makes no invalid-character check.
        /// </summary>
        public void ImportFile( Stream filedata, string destFileName )
        {
            destFileName = CleanFilename( destFileName );

            var outFile = new MyStream( filedata, this );
            m_files[destFileName] = outFile;
        }
        #endregion
    }
}
