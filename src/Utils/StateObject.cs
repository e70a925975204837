/*
 * Holds receive state for one socket: the socket, a byte buffer of BUFFER_SIZE bytes made per
 * instance, and a StringBuilder for gathering text.
 */
using System.Net.Sockets;
using System.Text;

namespace Solrofen.Utils
{
    // State object for receiving data from remote device.  
	public class StateObject{  
		// Client socket.  
		public Socket workSocket = null;  
		// Size of receive buffer.  
		public static int BUFFER_SIZE = 512;  
		// Real Receive buffer.  
		public byte[] buffer;
		public StringBuilder sb = new StringBuilder();

		public StateObject() {
			buffer = new byte[BUFFER_SIZE];
		}
	}
}
