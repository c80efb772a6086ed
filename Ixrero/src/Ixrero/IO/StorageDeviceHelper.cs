/*
 * Finds a StorageDevice for one player or for all players. It reuses the device already chosen for
 * that slot when it is still connected and ForceSelect is false, and otherwise opens the Guide's
 * storage device selector. Every call returns a DummyIAsyncResult, whose AsyncResult holds the
 * device and an IOResult. The blocking overloads wait on that handle while updating gamer
 * services. A device chosen in the selector is stored in m_devices, so later calls for the same
 * slot skip the selector.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Storage;

namespace Ixrero.IO
{
    // keeps the storage device chosen (for each player and for all players), and asks the
    // Guide's storage device selector only when forced or when it holds no connected device
    public static class StorageDeviceHelper
    {
        /// <summary>
        /// Device stays null when Result is a failure.
        /// </summary>
        public class AsyncResult
        {
            public StorageDevice Device { get; internal set; }
            public IOResult Result { get; internal set; }
        }

        // index 4 holds the device chosen for all players
        private static StorageDevice[] m_devices = new StorageDevice[5];

        /// <summary>
        /// Passing null as the player selects slot 4, the device shared by all players.
        /// </summary>
        public static IOResult GetStorageDevice( bool ForceSelect, out StorageDevice device )
        {
            return GetStorageDevice( null, ForceSelect, out device );
        }

        public static IOResult GetStorageDevice( PlayerIndex player, bool ForceSelect, out StorageDevice device )
        {
            return GetStorageDevice( (PlayerIndex?)player, ForceSelect, out device );
        }

        public static Threading.IAsyncResult<AsyncResult> GetStorageDeviceAsync( bool ForceSelect, object state )
        {
            return GetStorageDeviceAsync( null, ForceSelect, state );
        }

        public static Threading.IAsyncResult<AsyncResult> GetStorageDeviceAsync( PlayerIndex player, bool ForceSelect, object state )
        {
            return GetStorageDeviceAsync( (PlayerIndex?)player, ForceSelect, state );
        }

        private static IOResult GetStorageDevice( PlayerIndex? player, bool ForceSelect, out StorageDevice device )
        {
            // No state is passed here, because only the handle's result is read afterwards.
            var handle = GetStorageDeviceAsync( player, ForceSelect, null );

            // the main thread is blocked.. the guide has to be updated here
            while( !handle.AsyncWaitHandle.WaitOne( 15, false ) )
            {
                // Each 15 ms wait that ends without completion is followed by one gamer-services
                // update with an empty GameTime, and the loop runs until the handle completes.
                IxreroGame.Instance.GamerServices.Update( new GameTime() );
            }

            device = handle.Result.Device;
            return handle.Result.Result;
        }

        private static Threading.IAsyncResult<AsyncResult> GetStorageDeviceAsync( PlayerIndex? player, bool ForceSelect, object state )
        {
            // PlayerIndex.One to Four give slots 0 to 3, and no player gives slot 4.
            int slot = player.HasValue ? (int)player.Value : 4;
            var handle = new Threading.DummyIAsyncResult<AsyncResult>();
            handle.AsyncState = state;
            handle.Result = new AsyncResult();

            StorageDevice kept = m_devices[slot];
            // A stored device that is still connected is returned without any selector, and the
            // handle is completed before the method returns.
            if( !ForceSelect && kept != null && kept.IsConnected )
            {
                handle.Result.Device = kept;
                handle.Result.Result = IOResult.Succeeded;
                handle.CompletedSynchronously = true;
                handle.IsCompleted = true;
                return handle;
            }

            // Runs when the selector closes. The slot is overwritten only on success, so a
            // cancelled or disconnected choice leaves the earlier stored device in place and
            // reports Failed_StorageDeviceLost.
            AsyncCallback selected = delegate( IAsyncResult result )
            {
                StorageDevice device = Guide.EndShowStorageDeviceSelector( result );
                if( device != null && device.IsConnected )
                {
                    m_devices[slot] = device;
                    handle.Result.Device = device;
                    handle.Result.Result = IOResult.Succeeded;
                }
                else
                {
                    handle.Result.Result = IOResult.Failed_StorageDeviceLost;
                }
                handle.IsCompleted = true;
            };

            try
            {
                if( player.HasValue )
                {
                    Guide.BeginShowStorageDeviceSelector( player.Value, selected, state );
                }
                else
                {
                    Guide.BeginShowStorageDeviceSelector( selected, state );
                }
            }
            catch( GamerPrivilegeException )
            {
                // When the selector cannot open for lack of a signed-in profile, the handle
                // completes at once with Failed_NotSignedIn, and no callback runs.
                handle.Result.Result = IOResult.Failed_NotSignedIn;
                handle.IsCompleted = true;
            }

            return handle;
        }
    }
}
