using System;
using System.Collections.Generic;
using UnityEngine;

namespace Fentatec{
	public partial class FentatecFramework : FentatecAccessibility {
		[Serializable]
		public class ObjectForFentatec<T> {
			public string fentatecName;
			public T fentatecObject;
		}

		[Serializable]
		public class ObjectForFentatecCamera : ObjectForFentatec<Camera> {

		}
		/// <summary>
		/// List of all the cameras in the scene. The name of the camera can be changed, but the others needs to always be False.
		/// </summary>
		public List<ObjectForFentatecCamera> camerasForFentatec = new List<ObjectForFentatecCamera> ();

		[Serializable]
		public class ObjectForFentatecRenderer : ObjectForFentatec<Renderer> {

		}
		/// <summary>
		/// List of all the boundingBoxes in the scene (e.g. the walls in the world).
		/// </summary>
		public List<ObjectForFentatecRenderer> boundingBoxObjectsForFentatec = new List<ObjectForFentatecRenderer> ();

		[Serializable]
		public class ObjectForFentatecGameObject : ObjectForFentatec<GameObject> {
		}
		/// <summary>
		/// List of all the moveable models in the scene (e.g. player models).
		/// </summary>
		public List<ObjectForFentatecGameObject> moveableObjectsForFentatec = new List<ObjectForFentatecGameObject> ();

		[Serializable]
		public class MaterialObjectsForFentatec {
			public Renderer materialObject;
			public int materialSwitch;
			public List<Material> materials = new List<Material> ();
			public List<Texture2D> textures = new List<Texture2D> ();

			/// <summary>
			/// Index 0 of both lists starts as null, so a new entry always has one empty slot
			/// before any user material or texture.
			/// </summary>
			public MaterialObjectsForFentatec() {
				materials.Add (null);
				textures.Add (null);
			}
		}

		[Serializable]
		public class ScenesForFentatec {
			public string sceneName;
		}

		//A variable to determine whether fentatec is currently connected.
		public static bool FentatecIsConnected;

		void Awake () {
			// Keeps the scene running while unfocused so server callbacks and updates continue
			// when another window is active.
			Application.runInBackground = true;
			// The static flag stops a second framework instance or a reloaded scene from starting
			// and connecting to the server again.
			if (!FentatecIsConnected) {
				//Before connecting, the server is started.
				if (Application.platform.Equals (RuntimePlatform.WindowsEditor)) {
					FentatecFramework.setUpdateSection ("UnityProject " + FentatecFramework.getVersion ());
				} else {
					FentatecFramework.setUpdateSection ("UnityExecute " + FentatecFramework.getVersion ());
				}
				FentatecFramework.startFentatec ("--plugin=UNITY");
				string callType = "UNITY";
				// The name is the second-to-last path segment of dataPath; for ".../MyGame/Assets"
				// this gives "MyGame".
				var dataPathSegments = Application.dataPath.Split ('/');
				var appName = dataPathSegments [dataPathSegments.Length - 2];
				FentatecFramework.connect (callType, appName);
				//Sets up the coordinate system that the plugin should recive infomation in.
				FentatecFramework.initSystem ("x", "z", "y");
				FentatecIsConnected = true;
				// Registered with the connection, so a reloaded scene adds no further callbacks.
				FentatecFramework.setDisconnectCallBack(fentatecDisconnection);
				FentatecFramework.setConnectCallBack(fentatecConnection);
			}
			//After that, the connection is built up, but it is necessary to register the objects as well.

		}

		/// <summary>
		/// Registration waits for Start so all objects' Awake has run and the connection exists
		/// before anything is subscribed.
		/// </summary>
		void Start () {
			registerCameras();
			registerBoundingBoxes();
			registerMoveableObjects();
		}

		void registerCameras () {
			foreach (var camera in camerasForFentatec) {
				if (camera.fentatecObject != null) {
					if (camera.fentatecName.Equals("")) {
						Debug.LogWarning ("The camera: " + camera.fentatecObject + " has no name and can not be sent to fentatec!");
					} else {
						FentatecCamera c = camera.fentatecObject.gameObject.AddComponent (typeof(FentatecCamera)) as FentatecCamera;
						FentatecFramework.initializeCamera (camera.fentatecName, camera.fentatecName, c.moveCamera);
					}
				}
			}
		}

		void registerBoundingBoxes () {
			foreach (var boundingBox in boundingBoxObjectsForFentatec) {
				if (boundingBox.fentatecObject != null) {
					if (boundingBox.fentatecName.Equals("")) {
						Debug.LogWarning ("The bounding box: " + boundingBox.fentatecObject + " has no name and can not be sent to fentatec!");
					} else {
						// The world-space bounds go as their minimum corner and one edge along each
						// axis; the box is not moved by the server, so no component is added.
						Bounds bounds = boundingBox.fentatecObject.bounds;
						FentatecFramework.initializeBoundingBox (boundingBox.fentatecName, boundingBox.fentatecName, bounds.min, new Vector3 (bounds.size.x, 0, 0), new Vector3 (0, bounds.size.y, 0), new Vector3 (0, 0, bounds.size.z));
					}
				}
			}
		}

		void registerMoveableObjects () {
			foreach (var moveableObject in moveableObjectsForFentatec) {
				if (moveableObject.fentatecObject != null) {
					// Entries with an empty name are skipped with a warning; a null name would
					// throw here instead.
					if (moveableObject.fentatecName.Equals("")) {
						Debug.LogWarning ("The moveable object: " + moveableObject.fentatecObject + " has no name and can not be sent to fentatec!");
					} else {
						Vector3 po, vx, vy, vz;
						MeshFilter meshFilter = moveableObject.fentatecObject.GetComponent (typeof(MeshFilter)) as MeshFilter;
						// Without a mesh the object is sent as a unit box at its position, aligned
						// to the world axes.
						if (meshFilter == null) {
							po = moveableObject.fentatecObject.transform.position;
							vx = Vector3.right;
							vy = Vector3.up;
							vz = Vector3.forward;
						} else {
							// Edge vectors are the local bounds edges mapped to world space, so
							// they include rotation and scale; a unit cube scaled by 2 gives edges
							// of length 2.
							Bounds bounds = meshFilter.sharedMesh.bounds;
							var locMin = bounds.min;
							po = moveableObject.fentatecObject.transform.TransformPoint (locMin);
							vx = moveableObject.fentatecObject.transform.TransformPoint (locMin + new Vector3 (bounds.size.x, 0, 0)) - po;
							vy = moveableObject.fentatecObject.transform.TransformPoint (locMin + new Vector3 (0, bounds.size.y, 0)) - po;
							vz = moveableObject.fentatecObject.transform.TransformPoint (locMin + new Vector3 (0, 0, bounds.size.z)) - po;
						}
						// A zero-length edge means a flat or zero-scaled object; it is left
						// unregistered and gets no move component.
						if (vx.magnitude != 0 && vy.magnitude != 0 && vz.magnitude != 0) {
							FentatecMoveableObject m = moveableObject.fentatecObject.gameObject.AddComponent (typeof(FentatecMoveableObject)) as FentatecMoveableObject;
							FentatecFramework.initializeModel (moveableObject.fentatecName, moveableObject.fentatecName, m.moveMoveableObject, po, vx, vy, vz);
						}
					}
				}
			}
		}

		void OnApplicationQuit() {
			// Lists are emptied and the flag cleared before disconnecting, so a later Awake starts
			// a fresh connection.
			FentatecFramework.emptyLists();
			FentatecIsConnected = false;
			FentatecFramework.disconnect();
		}

		public void fentatecDisconnection() {
			if (myDisconnection != null) {
				myDisconnection ();
			} else {
				// With no handler set through addDisconnectedProc, losing the server quits the
				// application.
				Application.Quit ();
			}
		}

		public void fentatecConnection() {
			
		}
	}
}
