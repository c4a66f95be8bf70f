// The start: plays Unity's part on a small scene, and the tracking server's through the
// FentatecSocket stand-in.
using System;
using Fentatec;
using FentatecSocket;
using UnityEngine;

Mesh unitCube = new Mesh { bounds = new Bounds (new Vector3 (0, 0, 0), new Vector3 (1, 1, 1)) };
// Adding the framework runs its Awake, which connects.
FentatecFramework framework = new GameObject ("Fentatec").AddComponent<FentatecFramework> ();
Camera camera = new GameObject ("Main Camera").AddComponent<Camera> ();
GameObject wall = new GameObject ("Wall");
wall.AddComponent<MeshFilter> ().sharedMesh = unitCube;
wall.transform.position = new Vector3 (0, 1.5f, 5);
wall.transform.localScale = new Vector3 (10, 3, 0.2f);
GameObject cube = new GameObject ("Cube");
cube.AddComponent<MeshFilter> ().sharedMesh = unitCube;
cube.transform.position = new Vector3 (2, 0.5f, 1);
framework.camerasForFentatec.Add (new FentatecFramework.ObjectForFentatecCamera { fentatecName = "MainCamera", fentatecObject = camera });
framework.boundingBoxObjectsForFentatec.Add (new FentatecFramework.ObjectForFentatecRenderer { fentatecName = "Wall", fentatecObject = wall.AddComponent<Renderer> () });
framework.moveableObjectsForFentatec.Add (new FentatecFramework.ObjectForFentatecGameObject { fentatecName = "Cube", fentatecObject = cube });
framework.gameObject.SendMessage ("Start");

FentatecServer.sendCameraPose ("MainCamera", 1, 1.7f, -3, 0, 0, 0, 75, 0, -0.2f, 1, 0, 1, 0.2f);
show ("a camera pose");
FentatecServer.sendModelPose ("Cube", 0, 2, 0.5f, 4, 0, 0, 0, 1, 0, 0, 0, 1, 0);
show ("a model pose with v = 0");
FentatecServer.sendModelPose ("Cube", 1, -1, 0.5f, 3, 0, 0, 0, 0, 0, -1, 0, 1, 0);
show ("a model pose with v = 1");

FentatecFramework.sendMarker (1, 0.25f, 0.75f, 45, 1);
FentatecFramework.addDisconnectedProc (() => Debug.Log ("The disconnection handler ran."));
FentatecServer.dropConnection ();
framework.gameObject.SendMessage ("OnApplicationQuit");
Console.WriteLine ("The plug-in's calls:");
Console.Write (FentatecServer.callRecord ());

void show (string step) {
	Console.WriteLine ($"After {step}:");
	Console.WriteLine ($"  camera at {camera.transform.position}, forward {camera.transform.rotation * Vector3.forward}, field of view {camera.fieldOfView}");
	Console.WriteLine ($"  cube at {cube.transform.position}, forward {cube.transform.rotation * Vector3.forward}, active {cube.activeSelf}");
}
