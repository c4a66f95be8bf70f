/*
 * Moves its GameObject when the native library reports a camera update, but only while the
 * application is playing. It builds the rotation from normalized forward and up vectors, then sets
 * the position and the attached Camera's field of view.
 */
using UnityEngine;

namespace Fentatec{
	public class FentatecCamera : FentatecAccessibility {
		/// <summary>
		/// Instantiates a camera <see cref="Fentatec.FentatecCamera"/> with parameters.
		/// </summary>
		public void moveCamera (float x, float y, float z, float ya, float pa, float ra, float fov, float fx, float fy, float fz, float ux, float uy, float uz){
			if (Application.isPlaying) {
				if (this != null) {
					Vector3 fv = new Vector3 (fx, fy, fz).normalized;
					Vector3 uv = new Vector3 (ux, uy, uz).normalized;
					GetComponent<Camera> ().transform.rotation = Quaternion.LookRotation (fv, uv);
					transform.position = new Vector3 (x,y,z);
					GetComponent<Camera>().fieldOfView = fov;
				}
			}
		}
	}
}
