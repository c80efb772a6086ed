using System;
using System.Collections.Generic;
using System.IO;

namespace Ixrero.LiveSharing
{
    // data that the LiveShareConnection sends to and receives from the other consoles
    public interface ILiveSharedDataProtocol
    {
        /// <summary>
        /// writes this console's data; the connection adds the key and byte length around it
        /// </summary>
        void Transmit( BinaryWriter ouputStream );
        /// <summary>
        /// the stream holds only the bytes the other side's Transmit wrote
        /// </summary>
        void Recieve( BinaryReader inputStream );
    }

    // the protocols that the LiveShareConnection shares, each under its own key
    public static class ILiveSharedDataProtocolRegistration
    {
        private static Dictionary<UInt32, ILiveSharedDataProtocol> m_protocols = new Dictionary<UInt32, ILiveSharedDataProtocol>();

        public static void Register( ILiveSharedDataProtocol protocol, UInt32 key )
        {
            lock( m_protocols )
            {
                // a second registration under the same key replaces the first
                m_protocols[key] = protocol;
            }
        }

        public static IEnumerable<KeyValuePair<UInt32, ILiveSharedDataProtocol>> RegisteredProtocols
        {
            get
            {
                lock( m_protocols )
                {
                    // a copy, so callers enumerate without holding the lock
                    return new List<KeyValuePair<UInt32, ILiveSharedDataProtocol>>( m_protocols );
                }
            }
        }
    }
}
