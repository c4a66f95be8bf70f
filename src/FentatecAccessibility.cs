/*
 * Exposes entry points of the native FentatecSocket library as static externs and wraps the ones
 * that take callbacks. Scene objects are registered through the protected initialize helpers. Each
 * helper builds a fresh delegate, keeps it in a static list and only then passes it to native
 * code, so the delegate the library may later invoke stays referenced from managed code.
 * Connection events go the same way through setConnectCallBack and setDisconnectCallBack, while
 * myDisconnection holds a handler used only on the managed side. sendMarker wraps each marker in a
 * subscribe, send and unsubscribe of the MRI channel, numbering markers with a shared static
 * counter.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine;

namespace Fentatec{
	/// <summary>
	/// Derived components get the protected externs and initialize helpers; all state here is
	/// static, so it is shared by every instance and subclass.
	/// </summary>
	public class FentatecAccessibility : MonoBehaviour {
		public delegate void ConnectionCallBack();


		[DllImport ("FentatecSocket", EntryPoint = "getVersion", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
		public static extern string getVersion(); //Return the current version of Fentatec.

		/// <summary>
		/// FentatecFramework.Awake calls this before startFentatec, passing "UnityProject " or
		/// "UnityExecute " followed by getVersion().
		/// </summary>
		[DllImport("FentatecSocket", EntryPoint = "setUpdateSection", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
		public static extern void setUpdateSection(string section);

		[DllImport("FentatecSocket", EntryPoint = "connect", CharSet  = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
		public static extern void connect (string callType, string callSerial); //Connect to the running server on the computer on the network.

		[DllImport("FentatecSocket", EntryPoint = "connectTo", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
		public static extern void connectTo (string host, int port, string callType, string callSerial); //Connect to the running server on the computer on the network.

		[DllImport("FentatecSocket", EntryPoint = "disconnect", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
		protected static extern void disconnect();

		/// <summary>
		/// FentatecFramework.Awake calls this right after connect, passing "x", "z", "y".
		/// </summary>
		[DllImport("FentatecSocket", EntryPoint = "initSystem", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
		protected static extern void initSystem (string forwardVec, string upVec, string rightVec); //Set up the coordinate system.

		[DllImport("FentatecSocket", EntryPoint = "subscribeChannel", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
		protected static extern void subscribeChannel (string id); //Subscribe to a channel to receive information.
	
		/// <summary>
		/// Native code holds callBackHandle and calls it with camera updates, so callers go through
		/// initializeCamera, which keeps the delegate referenced.
		/// </summary>
		[DllImport ("FentatecSocket", EntryPoint = "subscribeCamera", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
		private static extern void subscribeCamera (string id, string cameraName, ProcDelegateCamera callBackHandle); //Add a camera ment to be controlled of the XReality system.
		/// <summary>
		/// Entries are only added, one per initializeCamera call, so each stays referenced for the
		/// rest of the run.
		/// </summary>
		private static List<ProcDelegateCamera> procDelegatesCameras = new List<ProcDelegateCamera>();

		/// <summary>
		/// Each Vector3 is flattened to three floats: po is the box origin and vx, vy, vz are its
		/// edge vectors, 12 floats in all.
		/// </summary>
		[DllImport ("FentatecSocket", EntryPoint = "subscribeBoundingBox", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
		private static extern void subscribeBoundingBox (string id, string boundingBoxName, float po_x, float po_y, float po_z, float vx_x, float vx_y, float vx_z, float vy_x, float vy_y, float vy_z, float vz_x, float vz_y, float vz_z); //Add a boundingBox ment to be controlled of the XReality system.

		[DllImport ("FentatecSocket", EntryPoint = "subscribeModel", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
		private static extern void subscribeModel (string id, string modelName, float po_x, float po_y, float po_z, float vx_x, float vx_y, float vx_z, float vy_x, float vy_y, float vy_z, float vz_x, float vz_y, float vz_z, ProcDelegateMoveableObject callBackHandle); //Add a model ment to be controlled of the XReality system.
		/// <summary>
		/// Plays the same role as procDelegatesCameras, with one entry per initializeModel call.
		/// </summary>
		private static List<ProcDelegateMoveableObject> procDelegatesMoveableObjects = new List<ProcDelegateMoveableObject>();

		[DllImport ("FentatecSocket", EntryPoint = "showDebug", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
		protected static extern void showDebug();

		[DllImport ("FentatecSocket", EntryPoint = "startFentatec", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
		protected static extern void startFentatec (string parameter); //Starting the server executable before connecting.

		[DllImport ("FentatecSocket", EntryPoint = "emptyLists", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
		protected static extern void emptyLists(); //Empty the lists of models, bounding boxes, and cameras.

		//Returns whether the connection is active without checking for errors.
		[DllImport ("FentatecSocket", EntryPoint = "isConnectedToFentatec", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
		public static extern bool isConnectedToFentatec();

		[DllImport ("FentatecSocket", EntryPoint = "addDisconnectionCallBack", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
		public static extern void addDisconnectionCallBack (ConnectionCallBack onDisconnect);

		[DllImport ("FentatecSocket", EntryPoint = "addConnectionCallBack", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
		public static extern void addConnectionCallBack (ConnectionCallBack onConnect);

		/// <summary>
		/// Holds both connect and disconnect delegates passed to native code, so they stay
		/// reachable; nothing removes entries, so every Awake that connects adds two more.
		/// </summary>
		private static List<ConnectionCallBack> connectCallbackList = new List<ConnectionCallBack>();

		public delegate void onDisconnected();

		/// <summary>
		/// FentatecFramework.fentatecDisconnection calls this when it is set and quits the
		/// application when it is null.
		/// </summary>
		public static onDisconnected myDisconnection; //Reference to the onDisconnected method with the delegate data type.

		[DllImport ("FentatecSocket", EntryPoint = "sendMRIMarker", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
		public static extern void sendMRIMarker (string mriName, string mriType, int markerNr, int timeStamp, float x, float y, float xh, float yh, float angle, int visible, int mriNr, float value1, float value2, float value3, int exclude);

		/// <summary>
		/// Overwrites rather than appends, so only the last handler is kept; passing null brings
		/// back quit-on-disconnect.
		/// </summary>
		public static void addDisconnectedProc(onDisconnected myOnDisconnect) {
			myDisconnection = myOnDisconnect;
		}

		[DllImport ("FentatecSocket", EntryPoint = "unSubscribeChannel", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
		public static extern void unSubscribeChannel(string channel); //Unsubscribe from a channel.

		/// <summary>
		/// Shared by all sendMarker calls; it starts at 0 and is incremented before use, so the
		/// first marker carries 1 and the third carries 3.
		/// </summary>
		private static int timeStamp = 0;

		/// <summary>
		/// x and y are passed again as xh and yh, with mriNr fixed at 1 and the three values and
		/// exclude at 0. For example, sendMarker(2, 0.5f, 0.25f, 90f, 1) as the first call sends
		/// marker 2 with timestamp 1 at (0.5, 0.25).
		/// </summary>
		public static void sendMarker(int markerNr, float x, float y, float angle, int visible) {
			timeStamp++;
			subscribeChannel("MRI");
			sendMRIMarker("MRI", "MRI_STANDARD", markerNr, timeStamp, x, y, x, y, angle, visible, 1, 0, 0, 0, 0);
			unSubscribeChannel("MRI");
		}

		/// <summary>
		/// The argument is wrapped in a new delegate and stored before registering, so the instance
		/// handed to native code is the one held by connectCallbackList.
		/// </summary>
		public static void setDisconnectCallBack (ConnectionCallBack onDisconnect) {
			ConnectionCallBack d = new ConnectionCallBack (onDisconnect);
			connectCallbackList.Add (d);
			addDisconnectionCallBack(d);
		}

		public static void setConnectCallBack (ConnectionCallBack onConnect) {
			ConnectionCallBack d = new ConnectionCallBack (onConnect);
			connectCallbackList.Add (d);
			addConnectionCallBack(d);
		}

		/// <summary>
		/// As with the connection callbacks, subscribeCamera receives the stored delegate d, not
		/// the moveCamera argument.
		/// </summary>
		protected static void initializeCamera(string id, string cameraName, ProcDelegateCamera moveCamera) {
			ProcDelegateCamera d = new ProcDelegateCamera(moveCamera);
			procDelegatesCameras.Add (d);
			subscribeCamera(id, cameraName, d);
		}

		/// <summary>
		/// No callback is involved, so nothing is kept in a list.
		/// </summary>
		protected static void initializeBoundingBox(string id, string boundingBoxName, Vector3 po, Vector3 vx, Vector3 vy, Vector3 vz) {
			subscribeBoundingBox(id, boundingBoxName, po.x, po.y, po.z, vx.x, vx.y, vx.z, vy.x, vy.y, vy.z, vz.x, vz.y, vz.z);
		}

		/// <summary>
		/// The delegate is stored before subscribeModel is called, and the vectors are flattened in
		/// the same origin-then-edges order as for bounding boxes.
		/// </summary>
		protected static void initializeModel(string id, string modelName, ProcDelegateMoveableObject moveMoveableObject, Vector3 po, Vector3 vx, Vector3 vy, Vector3 vz) {
			ProcDelegateMoveableObject d = new ProcDelegateMoveableObject(moveMoveableObject);
			procDelegatesMoveableObjects.Add (d);
			subscribeModel(id, modelName, po.x, po.y, po.z, vx.x, vx.y, vx.z, vy.x, vy.y, vy.z, vz.x, vz.y, vz.z, d);
		}

		[DllImport ("FentatecSocket", EntryPoint = "setUpdateFile", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
		public static extern void setUpdateFile (string updateFile); //Set the updatefile to something else

		/// <summary>
		/// FentatecCamera.moveCamera matches this signature; it uses x, y, z, fov and the fx..fz
		/// and ux..uz vectors and leaves ya, pa and ra unused.
		/// </summary>
		protected delegate void ProcDelegateCamera(float x, float y, float z, float ya, float pa, float ra, float fov, float fx, float fy, float fz, float ux, float uy, float uz);

		/// <summary>
		/// FentatecMoveableObject.moveMoveableObject activates the object when v equals 1 and
		/// deactivates it for any other value.
		/// </summary>
		protected delegate void ProcDelegateMoveableObject(int v, float x, float y, float z, float ya, float pa, float ra, float fx, float fy, float fz, float ux, float uy, float uz);
	}
}
