// The server's side of the stand-in for the native FentatecSocket library (FentatecSocket.c), for
// the example and the tests: send poses to what the plug-in subscribed, drop the connection, and
// read the record of the plug-in's calls.
using System.Runtime.InteropServices;

namespace FentatecSocket {
	public static class FentatecServer {
		// Answers whether a camera was subscribed under id.
		[DllImport ("FentatecSocket")]
		public static extern bool sendCameraPose (string id, float x, float y, float z, float ya, float pa, float ra, float fov, float fx, float fy, float fz, float ux, float uy, float uz);

		// Answers whether a model was subscribed under id.
		[DllImport ("FentatecSocket")]
		public static extern bool sendModelPose (string id, int v, float x, float y, float z, float ya, float pa, float ra, float fx, float fy, float fz, float ux, float uy, float uz);

		// Marks the connection lost, then calls every disconnection callback.
		[DllImport ("FentatecSocket")]
		public static extern void dropConnection ();

		// Every call the plug-in made, one line a call.
		[DllImport ("FentatecSocket")]
		public static extern string callRecord ();
	}
}
